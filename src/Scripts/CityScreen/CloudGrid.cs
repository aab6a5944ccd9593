/*
 * Fills an area with a regular grid of CloudView instances and lets callers clear or fade the
 * clouds that cover a rectangle. Awake builds the grid from the shadow or no-shadow prefab and
 * tracks each cloud in m_cloudsList, and Start then shifts each tracked cloud by a random amount.
 * ClearClouds removes matching clouds from the list and tells them to clear, while
 * SetTransparentClouds leaves them listed and only fades them; both use the same rectangle test.
 * Because of ExecuteInEditMode, the grid is also built in the editor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class CloudGrid : MonoBehaviour
{
    private const string CLOUD_PREFAB = "Prefabs/Cloud";
    private const string CLOUD_NO_SHADOW_PREFAB = "Prefabs/CloudNoShadow";

    #region Serialized variables

    /// <summary>
    /// Grid size is (m_amountx - 1) * m_zonesAmountx + 1 columns and (m_amounty - 1) *
    /// m_zonesAmounty + 1 rows; the defaults give 17 columns by 13 rows, or 221 clouds.
    /// </summary>
    [SerializeField]
    private int m_amountx = 5;

    [SerializeField]
    private int m_amounty = 4;

    [SerializeField]
    private int m_zonesAmountx = 4;

    [SerializeField]
    private int m_zonesAmounty = 4;

    /// <summary>
    /// Spacing between neighbouring clouds in local units; rows go downward along negative y.
    /// </summary>
    [SerializeField]
    private float m_step = 256.0f;

    /// <summary>
    /// Full width of the random offset; each axis gets a value in [-m_randomShift / 2,
    /// m_randomShift / 2], which is [-16, 16] with the default.
    /// </summary>
    [SerializeField]
    private float m_randomShift = 32.0f;

    /// <summary>
    /// Sprite names chosen at random per cloud; if the array is empty, each cloud keeps the
    /// prefab's sprite.
    /// </summary>
    [SerializeField]
    private string[] m_spriteNames;

    #endregion

    #region variables

    /// <summary>
    /// Null until CreateCloudGrid runs; holds only the instances that had a CloudView component.
    /// </summary>
    private List<CloudView> m_cloudsList;

    #endregion variables

    #region public properties

    public int AmountX
    {
        get
        {
            return m_amountx;
        }
        set
        {
            m_amountx = value;
        }
    }

    public int AmountY
    {
        get
        {
            return m_amounty;
        }
        set
        {
            m_amounty = value;
        }
    }

    public int ZonesAmountX
    {
        get
        {
            return m_zonesAmountx;
        }
        set
        {
            m_zonesAmountx = value;
        }
    }

    public int ZonesAmountY
    {
        get
        {
            return m_zonesAmounty;
        }
        set
        {
            m_zonesAmounty = value;
        }
    }

    public float Step
    {
        get
        {
            return m_step;
        }
        set
        {
            m_step = value;
        }
    }

    public float RandomShift
    {
        get
        {
            return m_randomShift;
        }
        set
        {
            m_randomShift = value;
        }
    }

    public string[] SpriteNames
    {
        get
        {
            return m_spriteNames;
        }
        set
        {
            m_spriteNames=value;
        }
    }

    #endregion public properties

    #region MonoBehaviour
    private void Awake()
    {
        CreateCloudGrid();
    }

    private void Start()
    {
        Randomize();
    }
    #endregion MonoBehaviour

    #region public methods
    public void CreateCloudGrid()
    {
        string cloudPrefabPath = string.Empty;
        if (RunOptions.Container.ShowCloudShadows.GetValue())
        {
            cloudPrefabPath = CLOUD_PREFAB;
        }
        else
        {
            cloudPrefabPath = CLOUD_NO_SHADOW_PREFAB;
        }
        GameObject prefabGO = DynamicContentProvider.Load(cloudPrefabPath) as GameObject;

        // Clock-seeded System.Random used only for picking sprites, separate from the
        // UnityEngine.Random used by Randomize.
        System.Random rand = new System.Random();

        m_cloudsList = new List<CloudView>();

        // The bounds are inclusive, which is where the extra column and row in the grid size come
        // from.
        for (int ix = 0; ix <= (m_amountx - 1) * m_zonesAmountx; ix++)
        {
            for (int iy = 0; iy <= (m_amounty - 1) * m_zonesAmounty; iy++)
            {
                // With step 256, ix = 2 and iy = 3 place a cloud at (512, -768).
                Vector3 pos = new Vector3(ix * m_step, -iy * m_step, 0.0f);
                GameObject cloud = Drameren.Tools.Instantiate(prefabGO, this.gameObject);
                CloudView cloudView = cloud.GetComponent<CloudView>();
                // Instances without a CloudView are still instantiated under this object but are
                // not tracked.
                if (cloudView != null)
                {
                    cloudView.transform.localPosition = pos;

                    if (m_spriteNames.Count() > 0)
                    {
                        // rand.Next() is never negative, so the modulo always gives a valid index.
                        cloudView.SetSprite(m_spriteNames[rand.Next() % m_spriteNames.Count()]);
                    }
                    m_cloudsList.Add(cloudView);
                }
            }
        }
    }

    public void Randomize()
    {
        if (m_cloudsList == null)
        {
            return;
        }

        foreach (CloudView c in m_cloudsList)
        {
            // Translate defaults to local space, so the offset is applied along this cloud's own
            // axes.
            c.transform.Translate(new Vector3(UnityEngine.Random.Range(-m_randomShift / 2.0f, m_randomShift / 2.0f), UnityEngine.Random.Range(-m_randomShift / 2.0f, m_randomShift / 2.0f), 0));
        }
    }

    public void ClearClouds(Rect rect, bool forced)
    {
        if (m_cloudsList == null)
        {
            return;
        }

        // A cloud matches if it lies within half a step of the rectangle, and the y range is moved
        // down by the rectangle's height because grid y is negative; for rect (0, 0, 512, 256)
        // with step 256, x must be in [-128, 640] and y in [-384, 128].
        CloudView[] deadClouds = m_cloudsList.FindAll((CloudView c) =>
        {
            return ((c.transform.localPosition.x >= rect.xMin - m_step / 2.0f)
            && (c.transform.localPosition.x <= rect.xMax + m_step / 2.0f)
            && (c.transform.localPosition.y >= (rect.yMin - rect.height - m_step / 2.0f))
            && (c.transform.localPosition.y <= (rect.yMax - rect.height + m_step / 2.0f)));
        }).ToArray();

        // Looping over the separate array lets Remove change m_cloudsList without breaking the
        // iteration.
        foreach (CloudView cloud in deadClouds)
        {
            // The cloud leaves the list before Clear runs, so later clear, fade or sorting calls
            // never reach it.
            m_cloudsList.Remove(cloud);
            cloud.Clear(forced);
        }
    }

    public void SetTransparentClouds(Rect rect)
    {
        if (m_cloudsList == null)
        {
            return;
        }

        CloudView[] transpClouds = m_cloudsList.FindAll((CloudView c) =>
        {
            return ((c.transform.localPosition.x >= rect.xMin - m_step / 2.0f)
            && (c.transform.localPosition.x <= rect.xMax + m_step / 2.0f)
            && (c.transform.localPosition.y >= (rect.yMin - rect.height - m_step / 2.0f))
            && (c.transform.localPosition.y <= (rect.yMax - rect.height + m_step / 2.0f)));
        }).ToArray();

        foreach (CloudView cloud in transpClouds)
        {
            // Faded clouds stay in the list, so a later ClearClouds can still remove them.
            cloud.SetTransparent();
        }
    }

    public void SetSortingOrderName(string sortingOrder)
    {
        for (int i = 0; i < m_cloudsList.Count; i++)
        {
            // Every tracked cloud needs a Renderer component for this assignment.
            m_cloudsList[i].GetComponent<Renderer>().sortingLayerName = sortingOrder;
        }
    }

    #endregion public methods
}
