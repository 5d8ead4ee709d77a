namespace Analytics.Events.FVC
{
    public enum AnaylticsParameterFFMPEG
    {
        Old,
        New
    }
}
