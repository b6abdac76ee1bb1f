namespace DalvaRa
{
    /// <summary>
    /// What the pen software asks to open: a whiteboard file for a new or an existing board, or an
    /// image to insert.
    /// </summary>
    public enum PensoftOpenFileType
    {
        New,
        Existing,
        InsertImage
    }

    /// <summary>
    /// What the pen software asks to save: a whiteboard file or a PDF.
    /// </summary>
    public enum PensoftSaveFileType
    {
        SWS,
        PDF
    }
}
