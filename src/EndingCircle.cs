using UnityEngine;

public class EndingCircle : MonoBehaviour {

	public static EndingCircle instance;
	private Animator animator;

	void Awake () {
		instance = this;
		animator = GetComponent<Animator> ();
	}

	// The menu and the game scene each hold a circle; the one shown last is the current one.
	void OnEnable () {
		instance = this;
	}

	public void Open () {
		animator.SetTrigger ("Open");
	}

	public void Close (Vector3 point) {
		Vector3 pos = transform.position;
		pos.x = point.x;
		pos.y = point.y;
		transform.position = pos;
		animator.SetTrigger ("Close");
	}

	public void White () {
		animator.SetTrigger ("White");
	}

	public void OneHundred () {
		animator.SetTrigger ("OneHundred");
	}
}
