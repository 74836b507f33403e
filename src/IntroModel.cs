/*
 * Model type for the intro view, built on DictionaryModel property storage.
 */
using EVLAVIK;

public class IntroModel : DictionaryModel
{
    public void ButtonNext()
    {

    }
}
