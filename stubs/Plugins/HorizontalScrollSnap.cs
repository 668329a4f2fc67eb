// Stand-in for the UI extension HorizontalScrollSnap (a paged horizontal scroll view).
namespace UnityEngine.UI
{
    /// <summary>
    /// Pages are the active children of the ScrollRect's content (or of this object), counted
    /// from 1. Initialize opens StartPage, kept within the pages when there are any.
    /// </summary>
    public class HorizontalScrollSnap : MonoBehaviour
    {
        public int StartPage = 1;
        public int TargetPage { get; private set; }

        public void Initialize()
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
            TargetPage = Mathf.Clamp(StartPage, 1, pages > 0 ? pages : int.MaxValue);
        }
    }
}
