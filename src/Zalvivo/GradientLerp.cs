/*
 * Tints a mesh from two gradients. OnCameraMove samples both at the given position and writes them
 * to _Color and _Color2 through a MaterialPropertyBlock, so the shared material is left unchanged.
 * Awake must run first to fetch the renderer.
 */
namespace Zalvivo {
	using UnityEngine;
	public class GradientLerp : MonoBehaviour 
	{
		[SerializeField]
		private Gradient topGradient;

		[SerializeField]
		private Gradient bottomGradient;

		private MeshRenderer renderer;
		private MaterialPropertyBlock block;

		private Color colorTop;
		private Color colorBottom;


		void Awake () 
		{
			renderer 	= base.GetComponent<MeshRenderer>();
			block 		= new MaterialPropertyBlock();
		}

		public void OnCameraMove(float pos) 
		{
			colorTop 	= topGradient.Evaluate(pos);
			colorBottom = bottomGradient.Evaluate(pos);
			
			renderer.GetPropertyBlock(block);
			block.SetColor("_Color", colorTop);
			block.SetColor("_Color2", colorBottom);
			renderer.SetPropertyBlock(block);
		}

	}
}
