/*
 * Holds an error code and an optional context object, and resolves a player-facing message in
 * three tiers. The first tier is a subclass override of GetCustomMessage. The second is a
 * localization key built from the numeric code. The last is a default format string filled with
 * that code.
 */
using Constructor.GameStruct.City.Research;
using Constructor.GameStruct.City.Inner;
using UnityEngine;

public class GameError
{
    public GameErrorCode Code {get; private set;}
    public object Context {get; private set;}

    public GameError(GameErrorCode code, object context = null)
    {
        Code = code;
        Context = context;
    }

    public string GetMessage()
    {
        var message = GetCustomMessage();

        if (string.IsNullOrEmpty(message))
        {
            // For a code whose numeric value is 7, the key is game_error_message_7, and it is read
            // only if LocMan reports it defined; an empty result also drops through to the default
            // text.
            var localizationKey = string.Format("game_error_message_{0}", (int)Code);
            if (LocMan.IsDefined(localizationKey))
            {
                message = LocMan.GetStr(localizationKey);
            }
        }

        if (string.IsNullOrEmpty(message))
        {
            message = LocMan.GetStrFormat("game_error_default_message", (int)Code);
        }

        return message;
    }

    protected virtual string GetCustomMessage()
    {
        return null;
    }

    public override string ToString()
    {
        return string.Format("[GameError: Code={0}, Context={1}]", Code, Context);
    }
}
