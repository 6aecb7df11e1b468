namespace JalveVio.Bottango
{
    using UnityEngine;

    /// <summary>
    /// The studio's log: each message goes to the console with the time it was logged.
    /// </summary>
    public class LogManager
    {
        public static LogManager Instance { get; private set; }

        public LogManager()
        {
            Instance = this;
        }

        public void Log(string message)
        {
            Debug.Log(System.DateTime.Now.ToString("HH:mm:ss") + " " + message);
        }
    }
}
