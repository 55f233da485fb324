// Replaces the maker's Common library (Common.Model.SocialPlatform.LoginResult): the outcomes of
// a login attempt, sent boxed with the Login message.
namespace Common.Model.SocialPlatform
{
    public enum LoginResult
    {
        Success,
        Failure,
        AccountNotMatch,
        ErrorFromAppServer,
        AppServerOff
    }
}
