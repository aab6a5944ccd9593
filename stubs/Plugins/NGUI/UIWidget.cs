// Stand-in for NGUI (not rebuilt): the base of the drawn widgets: colour, alpha, pivot, size; drawing is blank.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected Texture mTexture;
	protected UIPanel mPanel;
	Transform mTrans;

	public Color color { get { return mColor; } set { mColor = value; } }
	public float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }
	public virtual Texture mainTexture { get { return mTexture; } set { mTexture = value; } }

	// Size in units of the transform's scale.
	public virtual Vector2 relativeSize { get { return Vector2.one; } }

	void Start()
	{
		mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
	}

	// Drawing is blank: nothing to rebuild.
	public virtual void MarkAsChanged() { }
	public virtual void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Vector2> uvs2, BetterList<Color32> cols) { }
}
