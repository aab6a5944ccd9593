/*
 * Shows a train quarter on the city screen and, while the quarter is working, spawns an animated
 * CityTrain as a child of the quarter. Setup subscribes RecreateView to the quarter's
 * upgrade-finished event, picks a random spawn delay and loads the train prefab; Disable removes
 * that subscription. ChangeSprite sets the front texture, then either restarts the countdown or
 * destroys the current train. Update counts the delay down only while no train exists and the city
 * screen is current, then calls CreateCityTrain, which works out start and end points and passes
 * them to the train's animation.
 */
using System;

using UnityEngine;

/// <summary>
/// Class that shows train view for train quarter on city screen.
/// </summary>
public class TrainQuarterView : QuarterView
{

    #region Serialized variables

    [SerializeField]
    private Transform m_cityTrainAnchor = null;

    [SerializeField]
    private Vector3 m_cityTrainStartPos = new Vector3(2048f, 1273f, 0.0f);

    [SerializeField]
    private Vector3 m_cityTrainStopPos = new Vector3(653f, 981f, 0.0f);

    [SerializeField]
    private UITexturePlus m_frontTexture = null;

    #endregion

    #region variables

    /// <summary>
    /// Seconds left before the next spawn attempt; Update subtracts Time.deltaTime, and any value
    /// at or below zero makes Update call CreateCityTrain on each eligible frame.
    /// </summary>
    private float m_trainCreateDelay = 0.0f;
    /// <summary>
    /// Float bounds for UnityEngine.Random.Range, so each delay falls between 1 and 5 seconds
    /// inclusive.
    /// </summary>
    private float m_trainCreateDelayMin = 1f;
    private float m_trainCreateDelayMax = 5f;
    
    private GameObject m_cityTrainPrefab = null;

    private CityTrain m_cityTrain = null;

    /// <summary>
    /// Stays true until Start runs, so upgrade events that arrive before then are ignored by
    /// RecreateView.
    /// </summary>
    private bool m_isJustCreated = true;

    #endregion variables

    #region public methods

    public override void Disable()
    {
        // The null check covers a Disable that happens before Setup has assigned quarter data.
        if (m_quarterData != null)
        {
            m_quarterData.OnFinishUpgrading -= RecreateView;
        }

        base.Disable();
    }

    public override void Setup(BaseQuarterLogic quarterData)
    {
        base.Setup(quarterData);

        // Paired with the removal in Disable; without that removal the handler would keep firing
        // for a view that is gone.
        m_quarterData.OnFinishUpgrading += RecreateView;
      
        m_trainCreateDelay = UnityEngine.Random.Range(m_trainCreateDelayMin, m_trainCreateDelayMax);

        // May be null if loading fails; CreateCityTrain checks for that and spawns nothing.
        m_cityTrainPrefab = DynamicContentProvider.Load("Prefabs/CityScreenAnimatedObjects/CityTrain") as GameObject;
    }

    #endregion public methods

    #region private methods

    /// <summary>
    /// recreate quarter view
    /// </summary>
    /// <param name="quarterData"></param>
    private void RecreateView(BaseQuarterLogic quarterData)
    {
        if (m_isJustCreated)
        {
            return;
        }

        // The old quarter is destroyed before a new one is created from the same quarter data.
        CityScreenManager.Instance.m_cityScreen.DestroyQuarter(quarterData);
        CityScreenManager.Instance.m_cityScreen.CreateQuarter(quarterData);
    }

    /// <summary>
    /// change quarter sprite
    /// </summary>
    protected override void ChangeSprite()
    {
        base.ChangeSprite();

        int itemId = ImageManager.Instance.ResolveId(m_quarterData.m_item.m_itemId);
        // The resolved id is zero-padded to six digits, so id 42 gives "000042_top_512".
        string textureName = string.Format("{0:D6}_top_512", itemId);

        if (m_frontTexture != null)
        {
            m_frontTexture.TextureName = "Textures/Quarters/" + tk2dSystem.CurrentPlatform + "/" + textureName;
        }

        // Working restarts the random countdown; any other state destroys a train that already
        // exists.
        if (m_quarterData.State == QuarterState.Working)
        {
            ShelduleCityTrainCreation();
        }
        else if (m_cityTrain != null)
        {
            Destroy(m_cityTrain.gameObject);
        }
    }

    /// <summary>
    /// shedule creation of new city train
    /// </summary>
    public void ShelduleCityTrainCreation()
    {
        // Only resets the delay; the countdown runs only while m_cityTrain is null.
        m_trainCreateDelay = UnityEngine.Random.Range(m_trainCreateDelayMin, m_trainCreateDelayMax);
    }

    /// <summary>
    /// create city train
    /// </summary>
    private void CreateCityTrain()
    {
        // Returning here leaves the delay at or below zero, so Update tries again every frame
        // until the state allows a train.
        if (m_quarterData.State != QuarterState.Working && 
            m_quarterData.State != QuarterState.NeedClick)
        {
            return ;
        }

        if (m_cityTrainPrefab == null)
        {
            return ;
        }

        GameObject train = Drameren.Tools.Instantiate(m_cityTrainPrefab, this.gameObject);
        m_cityTrain = train.GetComponent<CityTrain>();

        if (m_cityTrain != null)
        {
            // The start point is converted into this quarter's local space, and its depth is set
            // relative to the quarter's world z.
            Vector3 startPos = m_cityTrainStartPos - this.transform.localPosition;
            startPos.z = -this.transform.position.z - 3.8f;

            // Unit vector along the track from start to stop; with the defaults it is (-1395,
            // -292) normalised.
            Vector2 dir = new Vector2(m_cityTrainStopPos.x - m_cityTrainStartPos.x, m_cityTrainStopPos.y - m_cityTrainStartPos.y);
            dir.Normalize();

            // The anchor position measured from the track start, in the same space as
            // m_cityTrainStartPos; m_cityTrainAnchor must be assigned for this line to run.
            Vector2 train_pos = new Vector2(
                this.transform.localPosition.x + m_cityTrainAnchor.localPosition.x - m_cityTrainStartPos.x,
                this.transform.localPosition.y + m_cityTrainAnchor.localPosition.y - m_cityTrainStartPos.y);

            // Projecting the anchor offset onto the track gives how far along the track the train
            // stops; an anchor 100 units along dir puts the stop at startPos + 100 * dir.
            Vector2 pos = new Vector2(startPos.x, startPos.y) + Vector2.Dot(dir, train_pos) * dir;
            
            Vector3 endPos = new Vector3();

            endPos.x = pos.x;
            endPos.y = pos.y;
            // The end depth is fixed instead of derived like the start depth.
            endPos.z = -0.3f;

            m_cityTrain.AnimateTrain(startPos, endPos);
        }
    }

    #endregion private methods
    
    #region MonoBehaviour

    private void Start()
    {
        m_isJustCreated = false;
    }

    private void Update()
    {
		if (!GameManager.Instance.IsInitialized)
        { 
            return;
        }

        // After the train object is destroyed, Unity's null comparison makes m_cityTrain equal
        // null, so the countdown resumes from whatever value m_trainCreateDelay holds.
        if (m_cityTrain == null && m_cityScreen.IsCurrentScreen) 
        {
            if (m_trainCreateDelay > 0) 
            {
                m_trainCreateDelay -= Time.deltaTime;
            } 
            else 
            {
                CreateCityTrain();
            }
        }
    }

    #endregion
}
