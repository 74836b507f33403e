/*
 * Bindable loading-screen model exposing a single Progress value.
 */
using EVLAVIK;

public class LoadingModel : DictionaryModel
{
    public float Progress
    {
        get { return GetProperty<float>("Progress"); }
        set { SetProperty("Progress", value); }
    }
}
