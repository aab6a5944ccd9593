namespace Drameren.AutoTests
{
    // Variable to control different levels of logging
    public enum TestScriptLogLevel
    {
        Default = 0,                    // log anything not in the other log levels (LogLevelGame will be its own log level)
        /// <summary>
        /// ScriptResult takes the value 1 implicitly, following Default at 0.
        /// </summary>
        ScriptResult
    }
}
