/*
 * Shows a long item list by building items in fixed-size chunks, one grid object per chunk, only
 * near the visible part of a draggable panel. Awake measures the scroll axis, clip length and
 * chunk length. Show stores the data source and builds a starting chunk. LateUpdate then asks for
 * the neighbours of existing chunks that come near the view, and each creation destroys chunks a
 * fixed index distance away. Clear restores the panel's starting position and clip and drops every
 * chunk.
 */
using System.Collections.Generic;
using UnityEngine;
using Drameren;

public class UIGridsList<T> : MonoBehaviour where T : IGridListData
{
    public GameObject m_pItemPrefab;
    public GameObject m_pGridPrefab;

    public int m_iGridItemsCount = 12;
    private Dictionary<int, GridData> _grids = new Dictionary<int, GridData>();
    
    public int m_iGridCreateTreshold = 100;    
    public int m_iGridDestroyRange = 2;

    protected T _itemsData;

    private bool Horisontal = true;

    private Vector3 _startingPosition;
    private float _clipRange;
    private UIGrid _grid;
    private UIPanel _panel;
    protected Transform _transform;
    private int _gridItemsLen;
    private float _gridLen;

    private bool firstGridExists;
    private int _firstGridIndx;
    protected Vector3 _vGridOffest;

    private Vector3    startingLocalPosition;
    private Vector4    startingClipRange;

    protected virtual void Awake()
    {
        _transform = transform;

        UIDraggablePanel panel = gameObject.GetComponent<UIDraggablePanel>();
        Horisontal = (panel.scale.x > 0);

        _panel = gameObject.GetComponent<UIPanel>();
        startingClipRange = _panel.clipRange;
        startingLocalPosition = transform.localPosition;

        _startingPosition = transform.localPosition + new Vector3(_panel.clipRange.x, _panel.clipRange.y, 0);
        _clipRange = Horisontal ? _panel.clipRange.z : _panel.clipRange.w;

        _grid = m_pGridPrefab.GetComponent<UIGrid>();

        // Rows or columns one chunk spans, rounded up: 12 items with maxPerLine 4 gives (12+3)/4 =
        // 3. A maxPerLine of 0 counts each item as a line.
        if (_grid.maxPerLine != 0)
            _gridItemsLen = (m_iGridItemsCount + _grid.maxPerLine - 1) / _grid.maxPerLine;
        else
            _gridItemsLen = m_iGridItemsCount;

        // For example, 3 lines with cellWidth 100 give a 300-unit chunk length. Vertical chunks
        // are offset downward.
        _gridLen = _gridItemsLen * (Horisontal? _grid.cellWidth : _grid.cellHeight);
        _vGridOffest = Horisontal ? new Vector3(_gridLen, 0, 0) : new Vector3(0, -_gridLen, 0);
    }

    protected virtual void LateUpdate()
    {
        if(!Application.isPlaying)
            return;
            
        // Displacement from the starting position along the scroll axis, with the vertical axis
        // sign-flipped.
        float p = Horisontal ? _transform.localPosition.x - _startingPosition.x : -(_transform.localPosition.y - _startingPosition.y);

        // Requests are collected first, because CreateGrid adds to and removes from _grids, which
        // must not change while its keys are enumerated.
        List<int> notExisted = new List<int>();
        foreach(int indx in _grids.Keys)
        {
            // Chunk span relative to the view, measured from the first chunk created. A start past
            // -threshold asks for the previous chunk, and an end before threshold plus clip length
            // asks for the next. CreateGrid ignores repeated, existing or negative indices.
            float grPosStart = p + (indx - _firstGridIndx) * _gridLen;
            float grPosEnd = grPosStart + _gridLen;

            if(grPosStart > -m_iGridCreateTreshold)
                notExisted.Add(indx - 1);

            if(grPosEnd < m_iGridCreateTreshold + _clipRange)
                notExisted.Add(indx + 1);
        }

        foreach(int indx in notExisted)
            CreateGrid(indx);
    }

    public virtual void Clear()
    {
        if (_panel != null)
        {
            _panel.clipRange = startingClipRange;
            transform.localPosition = startingLocalPosition;

            // Keys are copied for the same reason.
            List<int> delKeys = new List<int>(_grids.Keys);
            foreach(int indx in delKeys)
                DestroyGrid(indx);

            firstGridExists = false;
        }
    }

    private void CreateGrid(int indx)
    {
        if(indx >= 0 && !_grids.ContainsKey(indx))
        {
            GridData gridData = CreateGridGameObject(indx);
            if(gridData == null)
                return;

            _grids.Add(indx, gridData);
            
            // With a 300-unit horizontal chunk length, index 4 placed after first index 2 sits 600
            // units right of the prefab's position.
            gridData.m_vPosition = m_pGridPrefab.transform.localPosition + (indx - _firstGridIndx) * _vGridOffest;

            // This drops only the chunks exactly m_iGridDestroyRange away on each side.
            DestroyGrid(indx - m_iGridDestroyRange);
            DestroyGrid(indx + m_iGridDestroyRange);
        }
    }

    private void DestroyGrid(int indx)
    {
        if(_grids.ContainsKey(indx))
        {
            GameObject grdobj = _grids[indx].grid.gameObject;
            grdobj.SetActive(false);
            foreach(Transform childT in grdobj.transform)
                GameObject.Destroy(childT.gameObject);
            GameObject.Destroy(grdobj);

            _grids.Remove(indx);
        }
    }

    public void Show(T itemsData)
    {
        _itemsData = itemsData;
        CreateGrid(0);
    }

    public void Show(T itemsData, int indexToFocusOn)
    {
        // Integer division picks the chunk holding that item: 30 / 12 = chunk 2.
        int indx = indexToFocusOn / m_iGridItemsCount;

        _itemsData = itemsData;
        CreateGrid(indx);
    }

    private GridData CreateGridGameObject(int gridIndx)
    {
        int iFirstIndx = gridIndx * m_iGridItemsCount;
        int iLastIndx = iFirstIndx + m_iGridItemsCount;
        // Clamps the end to the item count. A chunk starting at or beyond it yields null.
        int lastCount = _itemsData.ItemsCount() < iLastIndx ? _itemsData.ItemsCount() : iLastIndx;

        if(iFirstIndx >= lastCount)
            return null;

        GameObject grid = Drameren.Tools.Instantiate(m_pGridPrefab, gameObject);
        grid.name = "Grid " + gridIndx.ToString();
        UIGrid cGrid = grid.GetComponent<UIGrid>();

        for(int indx = iFirstIndx; indx < lastCount; ++indx)
        {
            GameObject item = Drameren.Tools.Instantiate(m_pItemPrefab, grid);
            InitItem(item, indx);
        }

        GridData gridData = new GridData { grid = cGrid };
        cGrid.Reposition();

        if(!firstGridExists)
        {
            firstGridExists = true;
            _firstGridIndx = gridIndx;
        }

        return gridData;
    }

    public virtual void InitItem(GameObject item, int indx) {}
}
