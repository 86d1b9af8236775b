using System;

namespace WelmeVex.Factory
{
    /// <summary>
    /// Marks a string field that names a pool key.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class PoolKeyAttribute : Attribute
    {
    }
}
