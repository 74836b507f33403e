namespace EVLAVIK
{
    /// <summary>
    /// A view model, as held by a ListModel.
    /// </summary>
    public interface IModel
    {
    }
}
