using System;

namespace Drameren.AutoTests
{

    // Игровое логирование для выполнения сценариев тестирования
    public interface ILogger
    {
        /// <summary>
        /// Qualify with Drameren.AutoTests wherever another ILogger interface is also in scope.
        /// </summary>
        void Initialize();
        void Log( String logMessage );                  // log string on a new line
        void Clear();
    }

}
