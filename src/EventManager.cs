/*
 * Holds the program's events as static, parameterless notifications that any class can raise or
 * handle. Subscribers attach with +=, and each Void method raises one event. The null-conditional
 * call means raising an event with no subscribers does nothing.
 */
using System;

namespace BoberMate
{
    /// <summary>
    /// Program-wide events: the managers subscribe in their Start(), the window and the managers
    /// raise them through the Void methods.
    /// </summary>
    public static class EventManager
    {
        public static event Action SwitchingOperatingMode;
        public static event Action LaunchedProgram;
        public static event Action CreatedTask;
        public static event Action DeletedTask;
        public static event Action SavedSettings;
        public static event Action LoadedSettings;

        /// <summary>
        /// Raises the event synchronously: handlers run on the caller's thread, in order of
        /// subscription.
        /// </summary>
        public static void SwitchOperatingModeVoid()
        {
            SwitchingOperatingMode?.Invoke();
        }

        public static void LaunchProgram()
        {
            LaunchedProgram?.Invoke();
        }

        public static void CreateTaskVoid()
        {
            CreatedTask?.Invoke();
        }

        public static void DeleteTaskVoid()
        {
            DeletedTask?.Invoke();
        }

        public static void SaveSettingsVoid()
        {
            SavedSettings?.Invoke();
        }

        public static void LoadSettingsVoid()
        {
            LoadedSettings?.Invoke();
        }
    }
}
