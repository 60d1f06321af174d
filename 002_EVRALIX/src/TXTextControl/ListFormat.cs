namespace EVRALIX.TXTextControl
{
    /// <summary>
    /// List formatting of the selected paragraphs: the kind of list, the bullet or number
    /// character and what follows it. A new list format is no list.
    /// </summary>
    public class ListFormat
    {
        public ListType Type { get; set; } = ListType.None;

        public char BulletCharacter { get; set; } = '\u2022';

        public ListFormatCharacter FormatCharacter { get; set; } = ListFormatCharacter.Tab;

        public int Level { get; set; } = 1;

        public int StartNumber { get; set; } = 1;
    }
}
