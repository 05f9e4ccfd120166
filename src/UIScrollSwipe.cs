/*
 * Turns a ScrollRect into pages, with one toggle marking the current page. OnBeginDrag stores the
 * start x and enables dragging. OnEndDrag compares where the drag ends with each page position and
 * moves at most one page, switching the toggles. Enabling waits a frame and then returns to page
 * 0. currentPage is shared by all these handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

[RequireComponent(typeof(ScrollRect))]
public class UIScrollSwipe : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler {

    [System.Serializable]
    public class ScrollPage
    {
        public float pagePosition;
        public Toggle toggle;
    }

    public List<ScrollPage> pages;

    public RectTransform pagesRect;

    public ScrollRect scroll;
    public int currentPage = 0;

    public bool isRunning;
    int swipe;
    float xTemp;
    
    public void OnEndDrag(PointerEventData data)
    {
        swipe = 0;
        int indexCounter = 0;

        float width = pagesRect.rect.width / 100;
        // The final width is Screen.width / 100 in integer division, and distance is one seventh
        // of it. A 1080-pixel screen gives 10 and about 1.43.
        width = Screen.width / 100;
        // Delta is positive when the content has moved left, which lowers x.
        float delta = xTemp - transform.localPosition.x;
        float pagePosition;
        float distance = (width/7);
        for (int i = 0; i < pages.Count; i++)
        {
            pagePosition = pages[i].pagePosition;
            
            // Only the first match that is not the current page is stored.
            if (swipe == 0 && currentPage != i)
            {
                // swipe packs the page index in its ones digit and the direction in its sign. For
                // example, page 2 gives 12 with positive delta and -12 with negative, and Abs % 10
                // recovers 2.
                if (pagePosition + distance  > transform.localPosition.x + delta && pagePosition - distance < transform.localPosition.x + delta)
                    swipe = (i + 10) * (int)Mathf.Sign(delta);
                else if (pagePosition + distance < transform.localPosition.x + delta && pagePosition - distance > transform.localPosition.x + delta)
                {
                    swipe = (i + 10) * (int)Mathf.Sign(delta);
                    indexCounter++;
                    if (indexCounter > 1)
                        swipe = 0;
                }
            }
         }

        // Which page matched only starts the change. The move is always a single page: back when
        // delta is positive, forward when it is negative, and never past either end.
        if (swipe != 0 && currentPage != System.Math.Abs(swipe) % 10)
        {
            if (swipe > 0 && currentPage != 0)
            {
                pages[currentPage].toggle.isOn = false;
                currentPage--;
                pages[currentPage].toggle.isOn = true;
            }
            else if(swipe < 0 && currentPage + 1 < pages.Count)
            {
                pages[currentPage].toggle.isOn = false;
                currentPage++;
                pages[currentPage].toggle.isOn = true;
            }

        }
        swipe = 0;
    }

    public void OnBeginDrag(PointerEventData data)
    {
        xTemp = transform.localPosition.x;
        // Only OnDrag checks this flag.
        isRunning = true;
    }

    public void SwipePage(int pageID)
    {
        // An index out of range is clamped, so 5 with three pages gives 2. Only the target toggle
        // is turned on here.
        pageID = Mathf.Clamp(pageID, 0, pages.Count-1);
        currentPage = pageID;
        pages[pageID].toggle.isOn = true;
    }

    public void OnDrag(PointerEventData data)
    {
        if (!isRunning)
            return;
        // Only with exactly two pages: scrolling up picks page 1 and scrolling down picks page 0.
        if (data.scrollDelta.y != 0 && pages.Count == 2)
        {
            if (data.scrollDelta.y > 0)
            {
                SwipePage(1);

            }
            else if (data.scrollDelta.y < 0)
            {
                SwipePage(0);
            }
        }

    }

    public void OnEnable()
    {
        StartCoroutine(ResetCoroutine());
    }

    public IEnumerator ResetCoroutine()
    {
        // Waits a frame for the pages to enable, then drops any drag and goes back to the first page.
        yield return null;
        isRunning = false;
        // The current toggle is turned off before SwipePage(0) turns the first one on.
        pages[currentPage].toggle.isOn = false;
        SwipePage(0);
    }
}
