/*
 * Shows a paged license screen in which one page object is active at a time. NextPage and BackPage
 * move between pages and show or hide the next, back and accept buttons to fit the position. Reset
 * returns to the first page. CloseTerms and AcceptTerms set the accept toggle and mark the screen
 * as closable. OnClose checks that mark before falling back to paging backwards, and Hide clears
 * it again.
 */
using UnityEngine;
using UnityEngine.UI;

/// <seealso cref="UIScreen" />
public class OnRegestrationReadLicense : UIScreen
{
    public GameObject[] pages;
    public Toggle acceptToggle;
    [SerializeField] private Button nextButton;
    [SerializeField] private Button backButton;
    [SerializeField] private Button acceptButton;
    private int currentPage  = 0;
    /// <summary>
    /// Set by CloseTerms or AcceptTerms and cleared by Hide, so each showing needs one of those
    /// calls before OnClose answers true on a later page.
    /// </summary>
    private bool currentLicenseCanBeClosed;

    public void OpenTerms() 
    {
        ScreenController.Instance.ShowScreen<OnRegestrationReadLicense>(false, ShowScreenMode.Push, "");
        // Reset runs after the push, so the screen opens on the first page with only the next
        // button visible.
        Reset();
    }

    public override void Hide() 
    {
        base.Hide();
        Reset();
        currentLicenseCanBeClosed = false;
    }

    public void CloseTerms() 
    {
        acceptToggle.isOn = false;
        currentLicenseCanBeClosed = true;
    }
    
    public void AcceptTerms() 
    {
        acceptToggle.isOn = true;
        currentLicenseCanBeClosed = true;

    }

    public override bool OnClose() 
    {
        if (currentLicenseCanBeClosed) 
        {
            return true;
        }
        
        // Without the mark, a close request on a later page turns into a step back: on page 2 it
        // moves to page 1 and returns false.
        if (currentPage != 0)
        {
            BackPage();
            return false;
        }
        else
        {
            return true;
        }
    }

    private void Reset() 
    {
        nextButton.gameObject.SetActive(true);
        backButton.gameObject.SetActive(false);
        acceptButton.gameObject.SetActive(false);
        // The current page is hidden before the index is zeroed, so whichever page was showing is
        // turned off.
        pages[currentPage].SetActive(false);
        currentPage = 0;
        pages[currentPage].SetActive(true);
    }

    public void NextPage() 
    {
        if (currentPage == 0)
        {
            backButton.gameObject.SetActive(true);
        }

        pages[currentPage].SetActive(false);
        currentPage++;
        pages[currentPage].SetActive(true);

        // With three pages, moving from page 1 makes the index 2, the last one, so next is hidden
        // and accept is shown. Moving from page 0 to page 1 only reveals the back button.
        if (currentPage == pages.Length - 1) 
        {
            nextButton.gameObject.SetActive(false);
            acceptButton.gameObject.SetActive(true);
        }
        else
        {
            if (!nextButton.gameObject.activeInHierarchy) 
            {
                nextButton.gameObject.SetActive(true);    
            }
        }
    }

    public void BackPage() 
    {
        if (currentPage != 0)
        {
            if (currentPage == pages.Length - 1) 
            {
                nextButton.gameObject.SetActive(true);
                acceptButton.gameObject.SetActive(false);
            }
            
            pages[currentPage].SetActive(false);
            currentPage--;
            pages[currentPage].SetActive(true);

            if (currentPage == 0)
            {
                backButton.gameObject.SetActive(false);
            }
            else
            {
                if (!backButton.gameObject.activeInHierarchy) 
                {
                    backButton.gameObject.SetActive(true);
                }
            }
        }
    }
}
