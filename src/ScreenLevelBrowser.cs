/*
 * Shows a level pack as horizontally paged grids of level cells. DisplayPack loads the pack and
 * its progress. UpdateContent then sizes the pager, and UpdateDisplayedPages binds reusable Page
 * objects to the pages the pager currently shows. Each Page owns a fixed grid of pooled cell
 * objects that are rebound rather than recreated, and it is freed for reuse by setting pageIndex
 * to -1. pageIndex decides both which levels a page shows and where its cells sit. Screen-size
 * changes and pager scrolling both lead back into this same update path.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using PelnoNor.ScreenSystem;
using PelnoNor.Utils;
using GarleVia.Libraries.Flow3D;
using I2.Loc;
using PelnoNor;
using System.Collections.Generic;
using Gamelogic.Grids;
using System.Linq;

public class ScreenLevelBrowser : TweenFadeGUIScreen
{
  public IndexedObjectPool cellPool;
  public Text textTotalStars;
  
  /// <summary>
  /// Levels per page are gridWidth * gridHeight, e.g. 5 x 6 = 30.
  /// </summary>
  public int gridWidth = 5;
  public int gridHeight = 6;

  public int horizontalMargin = 10;
  public int verticalMargin = 10;

  public Vector2 cellSpacing = new Vector2(1, 1);

  /// <summary>
  /// Reusable page objects; an entry whose pageIndex is below zero is free.
  /// </summary>
  private readonly List<Page> _pages = new List<Page>();
  
  private IList<LevelStatus> _packProgress;

  private LevelPacks.Entry _pack;

  private int _levelsPerPage;
  /// <summary>
  /// Level to scroll to on the next update, or -1 once used.
  /// </summary>
  private int _scrollToLevel;
  /// <summary>
  /// Set by DisplayPack so the next UpdateContent resets the pager to page 0 before any requested
  /// scroll.
  /// </summary>
  private bool _firstUpdate;
  
  private Vector2 _cellDimensions;

  private ScrollRectPager _pager;

  private RectTransform parentTransform { get { return (RectTransform)this.transform.parent; } }

  public bool __CompilerHints()
  {
    var g = new RectGrid<LevelBrowserCell>(1, 1);

    var si = new ShapeStorageInfo<RectPoint>(new IntRect(), t => true);
    var rsi = new RectShapeInfo<LevelBrowserCell>(si);

    return g[g.First()] == null || rsi.Translate(RectPoint.Zero) != null;
  }

  protected override void Awake()
  {
    base.Awake();

    // Setup pager.
    _pager = GetComponentInChildren<ScrollRectPager>();
    _pager.DisplayedPagesChanged += OnDisplayedPagesChanged;

    // Cell size is read once from the pool prefab, so every cell is laid out with that size.
    _cellDimensions = cellPool.prefab.GetComponent<LevelBrowserCell>().Dimensions;
  }

  protected override void Start()
  {
    base.Start();
    // UpdateContent returns at once until DisplayPack has set a pack.
    UpdateContent();
  }

  protected override void OnAppearing(object objParam)
  {
    var param = (Parameter)objParam;

    // A negative ScrollToLevel reopens the pack at the level the player last opened in it.
    int scrollToLevel = (param.ScrollToLevel < 0 ? DataManager.current.GetLastOpenedLevel(param.PackSku) : param.ScrollToLevel);
    this.DisplayPack(param.PackSku, scrollToLevel);

    App.current.screenTitle = _pack.Title;
    ScreenSizeObserver.current.SizeChanged += OnScreenSizeChanged;
  }

  protected override void OnDisappearing()
  {
    ScreenSizeObserver.current.SizeChanged -= OnScreenSizeChanged;
  }


#region PackList
  
  public void DisplayPack(string sku, int scrollToLevel)
  {
      // Only the daily-puzzle pack shows the star total, and its puzzles are reloaded first if a
      // new day has begun.
      bool isDailyPuzzle = (sku == DailyPuzzlesManager.current.skuDailyPuzzlePack);
      textTotalStars.gameObject.SetActive(isDailyPuzzle);

      if(isDailyPuzzle)
        DailyPuzzlesManager.current.ReloadDailyPuzzlesIfNewDay();
      
      _pack = LevelPacks.GetBySku(sku);
      _packProgress = PlayerProgressManager.current.GetPackProgress(_pack.Sku);
      _scrollToLevel = scrollToLevel;
      _firstUpdate = true;
      
      _levelsPerPage = gridWidth * gridHeight;

      // Frees every page so cells from a previously shown pack are hidden before rebinding.
      foreach (var page in _pages)
        page.Reset();
      
      UpdateContent();
      
      // The total adds the stored daily total to the stars in this pack's current progress.
      if(isDailyPuzzle)
        textTotalStars.text = "<color=#BBB>" + ScriptLocalization.External.Total_Stars + ":</color> " + 
          (DataManager.current.dailyTotalStars.Value + _packProgress.Sum(s => s.Stars));
  }

    private void UpdateContent()
    {
      if(_pack == null)
        return;
      
      // Page count rounds up, e.g. 32 levels at 30 per page give 2 pages.
      int pageCount = Mathf.CeilToInt((float)(_pack.LevelCount) / _levelsPerPage);
      _pager.Initialize(pageCount);
      if (_firstUpdate)
      {
        _firstUpdate = false;
        _pager.ScrollToPage(0, false);
      }
      
      UpdateDisplayedPages();
    }
    
    private void UpdateDisplayedPages()
    {
      // Unsubscribed so that scrolling done here does not re-enter this method through the
      // handler; it is resubscribed at the end.
      _pager.DisplayedPagesChanged -= OnDisplayedPagesChanged;

      InitializePages(_pager.maxSimultaneousPagesDisplayed);
      
      if(_scrollToLevel >= 0)
      {
        // Integer division picks the page, e.g. level 31 at 30 per page is on page 1.
        _pager.ScrollToPage(_scrollToLevel / _levelsPerPage, false);
        _scrollToLevel = -1;
      }
      
      int current = _pager.currentPage;
      int first = _pager.firstDisplayedPage;
      int last = _pager.lastDisplayedPage;

      // With only one visible page, the following page is filled as well.
      if(first == last)
        ++last;

      // Pages outside the visible range are freed, except the current page, which keeps its
      // content.
      foreach (var page in _pages)
      {
        if (page.pageIndex == current)
          continue;

        if (page.pageIndex < first || page.pageIndex > last)
          page.pageIndex = -1;
      }

      for (int i = first; i <= last; ++i)
      {
        UpdatePageContent(i);
      }
      
      _pager.DisplayedPagesChanged += OnDisplayedPagesChanged;
    }

    private void UpdatePageContent(int pageIndex)
    {
      // Does this page exist already? If so, it is up-to-date.
      if (_pages.Any(p => p.pageIndex == pageIndex))
        return;

      // Get the first level for this page.
      int startLevel = pageIndex * _levelsPerPage;

      // Try to get an unused page.
      var page = _pages.FirstOrDefault(p => p.pageIndex < 0);
      // InitializePages only adds pages up to the requested count, here one more than the pager's
      // maximum.
      if (page == null)
      {
        // None available, create an additional page.
        Debug.LogWarning("SLB> Additional page created - shouldn't be necessary");
        InitializePages(_pager.maxSimultaneousPagesDisplayed + 1);
        page = _pages.First(p => p.pageIndex < 0);
      }

      // Update the page index.
      page.pageIndex = pageIndex;

      // Update the content of the page.
      for (int i = 0; i < page.itemsCount; i++)
      {
        // level is zero-based while the cell label is one-based, e.g. slot 4 of page 1 is level
        // 34, labelled 35.
        int level = startLevel + i;
        // Progress shorter than the pack, or a null entry, both become LevelStatus.None.
        var status = level >= _packProgress.Count ? null : _packProgress[level];
        if (status == null)
          status = LevelStatus.None;
        var levelObject = page[i];

        // Slots past the last level are hidden, e.g. only 2 of 30 slots show on the last page of a
        // 32-level pack.
        bool levelDisplayed = level < _pack.LevelCount;
        levelObject.SetActive(levelDisplayed);

        if (levelDisplayed)
        {
          levelObject.GetComponent<LevelBrowserCell>().UpdateContent(startLevel + i + 1, status);
          levelObject.transform.localPosition = page.GetCellPosition(i);
          // Old listeners are cleared because pooled cells are rebound to other levels; the new
          // closure captures this iteration's level.
          levelObject.GetComponent<Button>().onClick.RemoveAllListeners();
          levelObject.GetComponent<Button>().onClick.AddListener(() =>
          {
            Debug.Log(_pack.Sku + "level  " + level);
           ScreenManager.current.GoToScreen<ScreenGame>(new ScreenGame.Parameter(_pack.Sku, level));
          });
        }
      }
    }
    
    /// <summary>
    /// Only adds pages until the list holds pageCount; it never removes any.
    /// </summary>
    private void InitializePages(int pageCount)
    {
      for (int i = _pages.Count; i < pageCount; ++i)
        _pages.Add(new Page(this));
    }
    
    #region Pages struct

    /// <summary>
    /// A fixed gridWidth x gridHeight block of pooled cells, plus a cached position map for the
    /// page it currently shows.
    /// </summary>
    private sealed class Page
    {
      private readonly RectGrid<GameObject> _grid;
      /// <summary>
      /// Grid points in enumeration order, so a cell can be reached by a flat index.
      /// </summary>
      private readonly RectPoint[] _cellPositions;
      private readonly ScreenLevelBrowser _screen;
      private IMap3D<RectPoint> _gridMap;
      
      public int pageIndex = -1;
      /// <summary>
      /// Page index that _gridMap was built for; a mismatch forces a rebuild.
      /// </summary>
      private int _mapForIndex = -1;

      public Page(ScreenLevelBrowser screen)
      {
        _screen = screen;
        _grid = RectGrid<GameObject>.Rectangle(_screen.gridWidth, _screen.gridHeight);
        
        itemsCount = _grid.Count();

        _cellPositions = new RectPoint[itemsCount];

        int i = 0;
        foreach (var p in _grid)
        {
          // Each page takes its cells from the shared pool once, here, and keeps them.
          var item = _screen.cellPool.nextPooledObject;
          _grid[p] = item;
          _cellPositions[i++] = p;
        }
      }

      public int itemsCount { get; private set; }

      public void Reset()
      {
        // Pages that are already free are left as they are.
        if(pageIndex < 0)
          return;
        
        pageIndex = -1;

        foreach (var p in _grid)
        {
          var item = _grid[p];
          if (item != null)
            _grid[p].SetActive(false);
        }
        
        // Dropped so the next layout builds a new map, e.g. for a new screen size.
        _gridMap = null;
      }
      
      public Vector3 GetCellPosition(int index)
      {
        var cellSize = _screen._cellDimensions;
        var pageSize = _screen._pager.pageSize;
        
        // The map spaces cells by cell size times cellSpacing component-wise and centers the grid
        // on the screen. It shifts the grid by the page's offset from the pager's middle (with 3
        // pages, page 0 sits one pageSize.x left of center) and flips Y so rows increase
        // downwards.
        if (_gridMap == null || _mapForIndex != pageIndex)
        {
          _gridMap = new RectMap(cellSize.HadamardMul(_screen.cellSpacing))
            .AnchorCellMiddleCenter()
            .WithWindow(new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height))
            .AlignMiddleCenter(_grid)
            .TranslateX((pageIndex - (_screen._pager.pageCount - 1) / 2f) * pageSize.x)
            .Scale(new Vector2(1, -1))
            .To3DXY();
          _mapForIndex = pageIndex;
        }

        return _gridMap[_cellPositions[index]];
      }
      
      public GameObject this[int index]
      {
        get
        {
          return _grid[_cellPositions[index]];
        }
      }
    }
    
    #endregion

    #endregion

  #region Events handlers

    private void OnScreenSizeChanged()
    {
      // Layout depends on screen size, so all pages are freed and then rebuilt.
      foreach (var page in _pages)
        page.Reset();
      UpdateContent();
    }

    private void OnDisplayedPagesChanged()
    {
      UpdateDisplayedPages();
    }
    
  #endregion

    /// <summary>
    /// ScrollToLevel is zero-based; a negative value means the last opened level.
    /// </summary>
    public sealed class Parameter
    {
      public readonly string PackSku;
      public readonly int ScrollToLevel;

      public Parameter(string packSku, int scrollToLevel)
      {
        PackSku = packSku;
        ScrollToLevel = scrollToLevel;
      }
    }
}
