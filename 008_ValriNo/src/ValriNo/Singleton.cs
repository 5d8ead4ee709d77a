using System;

namespace ValriNo
{
  /// <summary>
  /// Represents singleton class.
  /// </summary>
  public static class Singleton<T>
  {
    /// <summary>
    /// One thread-safe instance per T; T needs a public parameterless constructor.
    /// </summary>
    private static Lazy<T> _instance = new Lazy<T>();
    /// <summary>
    /// Gets an instance of object.
    /// </summary>
    public static T Instance { get { return Singleton<T>._instance.Value; } }
  }
}
