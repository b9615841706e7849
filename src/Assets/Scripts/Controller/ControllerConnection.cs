public class ControllerConnection
{
    public bool connected;
    public bool signedIn;

    // this is appended to a controller slot mesasage
    // that way when we need another controller, we can just have the controller resend the messages ID
    string _controllerID = string.Empty;
    public string controllerID {
        get {
            return _controllerID;
        }
    }

    public int playerNumber = -1;

    string _playerName = string.Empty;
    public string playerName {
        get {
            return _playerName;
        }
    }

    /// <summary>
    /// The display name is fixed here: the AirConsole name when that platform is on, otherwise
    /// "GUEST " plus the id, so id "3" gives "GUEST 3".
    /// </summary>
    public ControllerConnection(string newControllerID) {
        _controllerID = newControllerID;

        if (PlatformManager.IsUsingPlatform(PlatformManager.Platform.AirConsole)) {
            _playerName = AirConsoleManager.instance.GetAirConsoleNameFromControllerId(_controllerID);
        } else {
            _playerName = "GUEST " + _controllerID;
        }
    }
}
