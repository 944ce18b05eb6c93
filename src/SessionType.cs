/// <summary>
/// Two kinds of session: NewInstall is 0 and NewSession is 1.
/// </summary>
public enum SessionType
{
    NewInstall,
    NewSession
}
