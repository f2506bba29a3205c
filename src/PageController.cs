/*
 * Runs a stack of UI pages under one canvas. One current page is visible, earlier ones are
 * suspended on a stack and come back in order as pages are removed. BeginPageController must run
 * first to create the collections and set the starting page. Pages are either added as given or
 * created from a template GameObject, which is instantiated under canvas unless a kept instance
 * exists. When a page ends, Wipe decides whether its GameObject is destroyed or deactivated and
 * kept in leftPages for reuse.
 */
using UnityEngine;

using System.Collections.Generic;

public class PageController : MonoBehaviour {
    #region Editor Attributes

    [Header("Page Controller")]
    public Transform canvas;

    #endregion
    
    #region Attributes

    /// <summary>
    /// Pages that are hidden rather than destroyed, keyed by the GameObject they were created from
    /// (or their own, when added as they are), so creating them again reuses the instance.
    /// </summary>
    private Dictionary<GameObject, IPage> leftPages;

    /// <summary>
    /// This holds the suspended pages, most recent on top. currentPage itself is not in it.
    /// </summary>
    private Stack<IPage> pages;
    private IPage currentPage;

    #endregion

    #region Methods

    public void AddPage(GameObject gameObject) {
        AddPage(gameObject.GetComponent<IPage>());
    }

    public void AddPage(IPage page) {
        // The old page is pushed and suspended before ShowPage makes the new one current, so
        // currentPage still refers to the old page here.
        SuspendCurrentPage();
        BeginPage(page);
    }

    public void AddPurePage(GameObject gameObject) {
        AddPage(new PurePage(gameObject));
    }

    private void BeginPage(IPage page) {
        ShowPage(page);
        page.Begin(this, false);
    }

    private void SuspendCurrentPage() {
        pages.Push(currentPage);
        currentPage.Suspend();
    }

    public void CreatePage(GameObject gameObject) {
        CreatePage(gameObject.GetComponent<IPage>());
    }

    public void CreatePage(IPage page) {
        AddPage(TryCreatePage(page));
    }

    public void CreatePurePage(GameObject gameObject) {
        CreatePage(new PurePage(gameObject));
    }

    private IPage TryCreatePage(IPage page) {
        // A kept instance is found by the template's GameObject, so creating the same page again
        // reuses it instead of instantiating.
        if (leftPages.ContainsKey(page.GameObject)) {
            page = leftPages[page.GameObject];
        } else {
            GameObject original = page.GameObject;
            GameObject newPage = Instantiate(original, canvas);
            
            // A PurePage wrapper is re-pointed at the clone, while other pages are replaced by the
            // IPage component found on the clone.
            if (page is PurePage) {
                (page as PurePage).gameObject = newPage;
            } else {
                page = newPage.GetComponent<IPage>();
            }

            // Only kept pages are registered under the template. Wiped pages are destroyed when
            // they end and instantiated afresh next time.
            if (!page.Wipe) {
                leftPages.Add(original, page);
            }
        }

        return page;
    }
    
    public T GetPage<T>() where T : IPage {
        // The cast throws InvalidCastException if the current page is not a T.
        return (T)currentPage;
    }

    private void DestroyPage(IPage page) {
        if (page.Wipe){
            Destroy(page.GameObject);
        } else {
            page.GameObject.SetActive(false);

            // The check skips pages already stored under their template. Otherwise the page is
            // stored under its own GameObject, and Dictionary.Add throws if that key is already
            // present.
            if (!leftPages.ContainsValue(page)) {
                leftPages.Add(page.GameObject, page);
            }
        }
    }

    private void EndPage() {
        currentPage.End();
        DestroyPage(currentPage);
    }

    public void RemovePage() {
        EndPage();
        
        // Pop throws on an empty stack. Return guards against this, but a direct call to
        // RemovePage does not.
        IPage page = pages.Pop();
        page.Resume();
        ShowPage(page);
    }

    public void ReplacePage(GameObject gameObject) {
        ReplacePage(gameObject.GetComponent<IPage>());
    }

    public void ReplacePage(IPage page, bool create = true) {
        EndPage();
        // With create false the given page is begun as is, with no lookup or instantiation.
        BeginPage(create ? TryCreatePage(page) : page);
    }

    public void ReplaceWithPurePage(GameObject gameObject) {
        ReplacePage(new PurePage(gameObject));
    }

    private void ShowPage(IPage page) {
        // The outgoing page is hidden before the incoming one is shown, so showing the same page
        // again leaves it active.
        SetPageVisibility(currentPage, false);
        SetPageVisibility(page, true);
        currentPage = page;
        InputUI.EventController.SwitchPage(page.GameObject);
    }

    private void SetPageVisibility(IPage page, bool value) {
        page.GameObject.SetActive(value);
    }

    public void Return() {
        int pageCount = pages.Count;
        
        // With nothing suspended Return does nothing, so the root page is never removed.
        if (pageCount == 0) {
            return;
        }

        RemovePage();
        
        // pageCount was read before the pop, so 1 means the root page is back and the stack is
        // empty. InputUI events are then disabled.
        if (pageCount == 1) {
            InputUI.EventController.Disable();
        }
    }

    #endregion

    #region Initialization

    protected void BeginPageController(GameObject gameObject) {
        BeginPageController(new PurePage(gameObject));
    }
    
    protected void BeginPageController(IPage page) {
        InitializeValues(page);
    }

    private void InitializeValues(IPage page) {
        leftPages = new Dictionary<GameObject, IPage>();
        pages = new Stack<IPage>();
        currentPage = page;
    }

    #endregion
}
