/*
 * Gives each direct child a distinct local z, stepping by LayerThickness in an order derived from
 * its x/y position. The split can run at once or be deferred to the next LateUpdate.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


public class UILayerSplitter : MonoBehaviour
{
	public float LayerThickness = 1;

	public void SplitChildren()
	{
		// Several requests in one frame collapse into a single split.
		m_PendingSplitFlag = true;
	}


	public void SplitChildrenImmediate()
	{
		var offset = 0f;
		var children = new List<Transform>();
		foreach(var child in transform)
		{
			children.Add(child as Transform);
		}

		// y is weighted ten times x, so lower children come first and x breaks ties. For example,
		// x = 0 and y = 0 gives 768/1536*10 + 1024/2048 = 5.5.
		var orderedChildren = children.OrderBy( t => 
			(768 + t.localPosition.y) / (1024 + 512) * 10 + 
			(1024 + t.localPosition.x) / (1024 * 2) );

		foreach(var child in orderedChildren)
		{
			var pos = child.localPosition;
			pos.z = offset;
			child.localPosition = pos;
			
			offset += LayerThickness;
		}
	}



	private void LateUpdate()
	{
		if(m_PendingSplitFlag)
		{
			m_PendingSplitFlag = false;
			SplitChildrenImmediate();
		}
	}

	private bool m_PendingSplitFlag = false;
}
