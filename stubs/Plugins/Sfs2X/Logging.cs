// SmartFox 2X client stand-in: Sfs2X.Logging exists only so CreatePartyPanel.cs's unused `using Sfs2X.Logging;` resolves (a namespace needs a type).
namespace Sfs2X.Logging
{
    public enum LogLevel { DEBUG = 100, INFO = 200, WARN = 300, ERROR = 400 }
}
