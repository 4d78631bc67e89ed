// Stand-in for the FunPlus platform SDK (namespace Funplus): the languages the SDK can be told
// the game is shown in.
namespace Funplus
{
    public enum FunplusLanguage
    {
        English,
        SimplifiedChinese,
        TraditionalChinese,
        Arabic,
        Dutch,
        French,
        German,
        Indonesian,
        Italian,
        Japanese,
        Korean,
        Norwegian,
        Polish,
        Portuguese,
        Russian,
        Spanish,
        Swedish,
        Thai,
        Turkish,
    }
}
