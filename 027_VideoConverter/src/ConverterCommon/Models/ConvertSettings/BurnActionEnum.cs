namespace VideoConverter.Models.ConvertSettings
{
    public enum BurnActionEnum
    {
        Burn,
        SaveISO,
        SaveFolder
    }
}
