namespace Mivitec
{
    /// <summary>
    /// One line of story text and the unlock it names, if any ("locations id" or "roads id").
    /// </summary>
    public struct StoryText
    {
        public string text;
        public string dropdown;
    }
}
