namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// Being internal, this can only be implemented inside this assembly. Callers need only these
    /// four members to drive any snapping scroll, whatever the implementation.
    /// </summary>
    internal interface IScrollSnap
    {
        //
        // Summary:
        //     Change Page to next or previous depending on integer input
        //
        // Parameters:
        //   page:
        //     -1 for previous 1 for next (can also use numbers greater than 1 to jump multiple
        //     pages)
        void ChangePage(int page);
        //
        // Summary:
        //     Function to set Lerp from public field in child class
        void SetLerp(bool value);
        //
        // Summary:
        //     Function to get current page from child class
        //
        // Returns:
        //     Int of current page
        int CurrentPage();
        //
        // Summary:
        //     MUST FIRE BASE CLASS EVENT IN CHILD CLASS!!! Triggers the start screen change bool
        //     to be true
        void StartScreenChange();
    }
}
