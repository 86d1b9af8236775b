/*
 * Lets a runnable report whether it is running and whether it has expired.
 */
namespace WelmeVex.Components.Animators
{
    public interface IRunnable
    {
        bool IsRunning { get; }
        bool IsExpired { get; }
    }
}
