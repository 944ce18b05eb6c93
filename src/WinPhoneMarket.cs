/// <summary>
/// Empty singleton type with no members of its own; any behaviour it has comes from the Singleton
/// base.
/// </summary>
public class WinPhoneMarket : Singleton<WinPhoneMarket> {

}
