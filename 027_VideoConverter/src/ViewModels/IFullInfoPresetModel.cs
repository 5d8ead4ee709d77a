namespace VideoConverter.ViewModels
{
    /// <summary>
    /// A preset as the format chooser lists it, with the output size it gives.
    /// </summary>
    public interface IFullInfoPresetModel
    {
        string Size { get; set; }
    }
}
