namespace WelmeVex.Components.Animators
{
    /// <summary>
    /// Marks an enumerator that a Chain resets before running it.
    /// </summary>
    public interface IResettable
    {
    }
}
