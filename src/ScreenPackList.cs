/*
 * Lists the player's purchased packs in two side-by-side views, classic and six-sided, switched by
 * two tab buttons. OnFirstLoad wires the tabs and places the views pageWidth apart inside
 * listsContainer. ChangeDisplayedList slides the container so the chosen view is in frame and
 * restyles the tabs. Both lists are refilled on each appearance and whenever the purchase
 * inventory changes while the screen is visible.
 */
using UnityEngine;
using UnityEngine.UI;
using PelnoNor;
using PelnoNor.ScreenSystem;
using PelnoNor.Utils;
using GarleVia.Libraries.Flow3D;
using System.Collections.Generic;
using System.Linq;

public class ScreenPackList : TweenFadeGUIScreen
{
  public Sprite baseButtonColor;
  public Sprite highlightedButtonColor;

  public Button buttonBasic;
  public Button button6Sides;
  
  public int pageWidth = 500;
  
  public PackListView packListBasic;
  public PackListView packList6Sides;
  
  public Transform listsContainer;
  
  public Color baseButtonTextColor = Color.white;
  public Color baseHighlightedButtonTextColor = Color.white;
  
  private AbstractGoTween _currentTween;

  private List<PackListView> _packLists;
  private List<Button> _buttons;
  
  protected override void OnFirstLoad()
  {
    buttonBasic.onClick.AddListener(() =>
    {
      ChangeDisplayedList(packListBasic);
    });
    
    button6Sides.onClick.AddListener(() =>
    {
      ChangeDisplayedList(packList6Sides);
    });
    
    // Order matters: a view's index sets both its x position and the container offset used to show
    // it.
    _packLists = new List<PackListView>()
    {
      packListBasic,
      packList6Sides
    };

    _buttons = new List<Button>()
    {
      buttonBasic,
      button6Sides
    };
    

    // Set packs views position
    for(int i = 0; i < _packLists.Count; i++)
    {
      var packList = _packLists[i];
      var rect = (RectTransform) packList.transform;

      // E.g. with pageWidth 500 the second view sits at x 500.
      rect.anchoredPosition = new Vector2(i * pageWidth, 0);
    }

    ChangeDisplayedList(packListBasic);
  }

  protected override void OnAppearing(object objParam)
  {
    App.current.screenTitle = I2.Loc.ScriptLocalization.Screen_Title.Packs;
    PurchaseManager.current.InventoryChanged += OnInventoryChanged;
    UpdateLists();
  }

  protected override void OnDisappearing()
  {
    PurchaseManager.current.InventoryChanged -= OnInventoryChanged;
  }

  private void OnInventoryChanged()
  {
    UpdateLists();
  }

  private void UpdateLists()
  {
    var allPacks = LevelPacks.Packs.ToList();
    // Only packs the player has purchased are listed.
    allPacks = allPacks.Where(p => PurchaseManager.current.HasPurchasedPack(p.Sku)).ToList();
    
    // Global progress is computed once and passed to both views.
    var playerProgress = PlayerProgressManager.current.ComputeGlobalProgress();

    packListBasic.DisplayPacks(allPacks.Where(p => p.Category == PackCategory.Classic).ToList() , playerProgress);
    
    packList6Sides.DisplayPacks(allPacks.Where(p => p.Category == PackCategory.SixSides).ToList() , playerProgress);
  }

  
  public void ChangeDisplayedList(PackListView showList)
  {
    int showListIndex = _packLists.IndexOf(showList);
    
    // Kill previous tween
    if(_currentTween != null)
      _currentTween.destroy();
    
    // Sliding left by index times pageWidth brings the chosen view to x 0, e.g. -500 for the
    // six-sided list.
    _currentTween = Go.to(listsContainer.transform,0.5f,
      new GoTweenConfig()
      .setEaseType(GoEaseType.CubicOut)
      .anchoredPosition(new Vector2(showListIndex * -pageWidth, 0)));


    if(showList == packListBasic)
    {
      HighlightButton(buttonBasic);
    }

    else if(showList == packList6Sides)
    {
      HighlightButton(button6Sides);
    }
  }

  void HighlightButton(Button highlightButton)
  {
    foreach (var singleButton in _buttons)
    {
      AnimateButton(singleButton,singleButton == highlightButton);
    }
  }

  void AnimateButton(Button button, bool highlight)
  {
    var text = button.transform.GetChild(0).GetComponent<Text>();
    // Running tweens on the button image and label are stopped before their sprite and color are
    // set directly.
    Go.killAllTweensWithTarget(button.image);
    Go.killAllTweensWithTarget(text);

    if(highlight)
    {
      button.image.sprite = highlightedButtonColor;
      button.transform.GetChild(0).GetComponent<Text>().color = baseHighlightedButtonTextColor;
    }

    else
    {
      button.image.sprite = baseButtonColor;
      button.transform.GetChild(0).GetComponent<Text>().color = baseButtonTextColor;
    }
  }
}
