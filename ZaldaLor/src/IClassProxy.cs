namespace ZaldaLor
{
    /// <summary>
    /// Everything the class proxy offers: the course, local control and remote drawing.
    /// </summary>
    public interface IClassProxy : ICourse, ILocalCommunication, IRemoteDraw
    {
    }
}
