// Stand-in for the UI extension HorizontalScrollSnap (a paged horizontal scroll view).
namespace UnityEngine.UI
{
    /// <summary>
    /// Pages are the active children of the ScrollRect's content (or of this object), counted
    /// from 1. Initialize opens StartPage, kept within the pages when there are any; a horizontal
    /// swipe of the mouse or finger turns one page, to the next when it goes left.
    /// </summary>
    public class HorizontalScrollSnap : MonoBehaviour
    {
        public int StartPage = 1;
        public int TargetPage { get; private set; }

        Vector3 swipeStart;

        public void Initialize()
        {
            TargetPage = Mathf.Clamp(StartPage, 1, LastPage());
        }

        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                swipeStart = Input.mousePosition;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                Vector3 swipe = Input.mousePosition - swipeStart;
                if (Mathf.Abs(swipe.x) > 20f && Mathf.Abs(swipe.x) > Mathf.Abs(swipe.y))
                {
                    TargetPage = Mathf.Clamp(TargetPage + (swipe.x < 0f ? 1 : -1), 1, LastPage());
                }
            }
        }

        int LastPage()
        {
            ScrollRect scroll = GetComponent<ScrollRect>();
            Transform content = scroll != null && scroll.content != null ? scroll.content : transform;
            int pages = 0;
            foreach (Transform page in content)
            {
                if (page.gameObject.activeSelf)
                {
                    pages++;
                }
            }
            return pages > 0 ? pages : int.MaxValue;
        }
    }
}
