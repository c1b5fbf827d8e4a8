/*
 * Animates pooled cookie or coin sprites flying from a start area to a target point. Awake builds
 * both pools once, so it must run before MoveCoins or MoveCookies are called. A Move call picks
 * the kind, gives each item a random start offset and a negative start time as a delay, and Update
 * then advances every active item along AppControl.GetNeededPosition. Items fade out near the end
 * and are hidden when done. The fields amount, activeAmount, isCoin and globalSpeed are shared by
 * the Move calls, Update and CancelCounting, and only one kind flies at a time.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Летающие монеты.
/// </summary>
public class FlyingCoins : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the last instance to wake is the one reached through it.
	/// </summary>
	public static FlyingCoins instance;

	/// <summary>
	/// Печеньки.
	/// </summary>
	public SpriteRenderer cookieImage;

	/// <summary>
	/// Монетки.
	/// </summary>
	public SpriteRenderer coinImage;

	/// <summary>
	/// Максимальное количество монет.
	/// </summary>
	public int maxAmount = 100;

	/// <summary>
	/// Each pool holds maxAmount items, built in Awake; indexes past that would throw.
	/// </summary>
	List<Item> cookieClones = new List<Item>();
	List<Item> coinClones = new List<Item>();
	bool isMoving;
	Vector2 targetPos;
	/// <summary>
	/// Update walks the first amount items of the current pool; activeAmount counts how many are
	/// still visible, and reaching zero ends the flight.
	/// </summary>
	int amount;
	int activeAmount;
	bool isCoin;
	/// <summary>
	/// Scales every item's progress and grows by 2 per second of flight, so items speed up the
	/// longer a batch lasts.
	/// </summary>
	float globalSpeed;

	void Awake()
	{
		instance = this;
		// The templates are hidden before cloning, so every clone also starts inactive.
		cookieImage.gameObject.SetActive(false);
		coinImage.gameObject.SetActive(false);
		for (int i = 0; i < maxAmount; i++)
		{
			SpriteRenderer image = Instantiate(cookieImage);
			Item item = new Item();
			item.spriteRenderer = image;
			item.transform = image.transform;
			item.transform.localScale *= Random.Range(0.9f, 1.1f);
			item.transform.localEulerAngles = Vector3.forward * Random.Range(0f, 360f);
			item.time = 0;
			// At globalSpeed 1 a speed of 0.25 would cover the path in 4 seconds, but the growing
			// globalSpeed shortens that.
			item.speed = Random.Range(0.2f, 0.3f);
			item.transform.SetParent(transform);
			cookieClones.Add(item);
			
			image = Instantiate(coinImage);
			item = new Item();
			item.spriteRenderer = image;
			item.transform = image.transform;
			item.transform.localScale *= Random.Range(0.9f, 1.1f);
			item.transform.localEulerAngles = Vector3.forward * Random.Range(0f, 360f);
			item.time = 0;
			item.speed = Random.Range(0.2f, 0.3f);
			item.transform.SetParent(transform);
			coinClones.Add(item);
		}
	}

	void Update()
	{
		if (isMoving && isCoin)
		{
			for (int i = 0; i < amount; i++)
			{
				if (coinClones[i].transform.gameObject.activeSelf)
				{
					Item item = coinClones[i];
					// Item is a struct, so the changed copy must be written back into the list;
					// with deltaTime 0.02, speed 0.25 and globalSpeed 1, time grows by 0.005.
					item.time = coinClones[i].time + Time.deltaTime * coinClones[i].speed * globalSpeed;
					// Clamping to 0 keeps an item with a negative time waiting at its start
					// position until its delay runs out.
					item.transform.position = AppControl.GetNeededPosition(coinClones[i].startPos, targetPos, Mathf.Min(1, Mathf.Max(0,coinClones[i].time)));
					coinClones[i] = item;

					float endTime = 0.1f;
					// The fade covers the last tenth of the path; at time 0.95 the alpha is 1
					// minus 0.05 divided by 0.1, which is 0.5.
					if (coinClones[i].time >= 1 - endTime)
					{
						Color color = coinClones[i].spriteRenderer.color;
						color.a = 1-(coinClones[i].time - (1 - endTime))/endTime;
						coinClones[i].spriteRenderer.color = color;
					}

					if (coinClones[i].time >= 1)
					{
						coinClones[i].transform.gameObject.SetActive(false);
						activeAmount--;
					}
				}
			}

			globalSpeed += Time.deltaTime * 2;

			if (activeAmount == 0)
			{
				isMoving = false;
				amount = 0;
			}
		}
		
		// Same steps as the coin branch, applied to the cookie pool.
		if (isMoving && !isCoin)
		{
			for (int i = 0; i < amount; i++)
			{
				if (cookieClones[i].transform.gameObject.activeSelf)
				{
					Item item = cookieClones[i];
					item.time = cookieClones[i].time + Time.deltaTime * cookieClones[i].speed * globalSpeed;
					item.transform.position = AppControl.GetNeededPosition(cookieClones[i].startPos, targetPos, Mathf.Min(1, Mathf.Max(0, cookieClones[i].time)));
					cookieClones[i] = item;

					float endTime = 0.1f;
					if (cookieClones[i].time >= 1 - endTime)
					{
						Color color = cookieClones[i].spriteRenderer.color;
						color.a = 1 - (cookieClones[i].time - (1 - endTime)) / endTime;
						cookieClones[i].spriteRenderer.color = color;
					}

					if (cookieClones[i].time >= 1)
					{
						cookieClones[i].transform.gameObject.SetActive(false);
						activeAmount--;
					}
				}
			}

			globalSpeed += Time.deltaTime * 2;

			if (activeAmount == 0)
			{
				isMoving = false;
				amount = 0;
			}
		}
	}

	/// <summary>
	/// Переместить монетки.
	/// </summary>
	public void MoveCoins(Vector2 myStartPos, Vector2 myTargetPos, int myAmount, Vector2 random, float globalSpeed = 1)
	{
		// Clamping keeps the loop below inside the pool.
		if (myAmount > maxAmount)
		{
			myAmount = maxAmount;
		}
		// Only one kind flies at a time, so a batch of the other kind is put away first.
		if (!isCoin)
		{
			amount = 0;
			foreach (var clone in cookieClones) clone.transform.gameObject.SetActive(false);
		}
		isCoin = true;
		isMoving = true;
		targetPos = myTargetPos;
		// Keeping the larger count restarts items from a bigger batch of coins still in flight, all
		// towards the new target.
		amount = Mathf.Max(amount, myAmount);
		activeAmount = amount;
		this.globalSpeed = globalSpeed;
		for (int i = 0; i < amount; i++)
		{
			Item item = coinClones[i];
			// The delay scales with the batch share of the pool; 50 of 100 gives start times
			// between -2.5 and 0, so bigger batches spread out more.
			item.time = Random.Range(-5f, 0) * ((float) myAmount/maxAmount);
			item.startPos = myStartPos + Vector2.right*Random.Range(-random.x, random.x) + Vector2.up*Random.Range(-random.y, random.y);
			item.transform.position = item.startPos;
			// Resets the alpha left behind by an earlier fade.
			item.spriteRenderer.color = Color.white;
			coinClones[i] = item;
			coinClones[i].transform.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Переместить печеньки.
	/// </summary>
	public void MoveCookies(Vector2 myStartPos, Vector2 myTargetPos, int myAmount, Vector2 random, float globalSpeed = 1)
	{
		// Mirrors MoveCoins with the two pools swapped.
		if (myAmount > maxAmount)
		{
			myAmount = maxAmount;
		}
		if (isCoin)
		{
			amount = 0;
			foreach (var clone in coinClones) clone.transform.gameObject.SetActive(false);
		}
		isCoin = false;
		isMoving = true;
		targetPos = myTargetPos;
		amount = Mathf.Max(amount, myAmount);
		activeAmount = amount;
		this.globalSpeed = globalSpeed;
		for (int i = 0; i < amount; i++)
		{
			Item item = cookieClones[i];
			item.time = Random.Range(-5f, 0) * ((float)myAmount / maxAmount);
			item.startPos = myStartPos + Vector2.right * Random.Range(-random.x, random.x) + Vector2.up * Random.Range(-random.y, random.y);
			item.transform.position = item.startPos;
			item.spriteRenderer.color = Color.white;
			cookieClones[i] = item;
			cookieClones[i].transform.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Hides only items that have not started moving yet (time at or below 0); items already in
	/// flight finish. If every item was still waiting, activeAmount reaches zero and the next
	/// Update stops the flight.
	/// </summary>
	public void CancelCounting()
	{
		if (isCoin)
		{
			foreach (var clone in coinClones)
			{
				// clone is a struct copy, but its transform is a reference, so SetActive still
				// hides the real object.
				if (clone.time <= 0 && clone.transform.gameObject.activeSelf)
				{
					clone.transform.gameObject.SetActive(false);
					activeAmount--;
				}
			}
		}
		else
		{
			foreach (var clone in cookieClones)
			{
				if (clone.time <= 0 && clone.transform.gameObject.activeSelf)
				{
					clone.transform.gameObject.SetActive(false);
					activeAmount--;
				}
			}
		}
	}

	struct Item
	{
		public Vector2 startPos;
		public Transform transform;
		public SpriteRenderer spriteRenderer;
		public float time;
		public float speed;
	}
}
