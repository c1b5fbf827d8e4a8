// Stand-in for the image-effect asset's base class (Colorful): an effect's material is made from a shader name.
using UnityEngine;

namespace Colorful {
	public abstract class BaseEffect : MonoBehaviour {
		protected Material m_Material;
		public Material Material {
			get {
				if (m_Material == null) m_Material = new Material ("Hidden/Colorful/" + GetType ().Name);
				return m_Material;
			}
		}
		protected abstract void OnRenderImage (RenderTexture source, RenderTexture destination);
	}
}
