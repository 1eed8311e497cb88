namespace Norlenex.Languages
{
    public enum Language
    {
        Chinese,
        English
    }
}
