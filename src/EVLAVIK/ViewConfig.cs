namespace EVLAVIK
{
    /// <summary>
    /// A view's settings; layer holds a ViewLayer value as its number.
    /// </summary>
    public class ViewConfig
    {
        public int layer;
    }
}
