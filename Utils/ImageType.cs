namespace Utils
{
    public enum ImageType
    {
        Default,
        BlackWhite
    }
}
