using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;

namespace Communication.Core
{
  /// <summary>
  /// Loads compressed resources embedded in an assembly.
  /// </summary>
  public static class ResourceStreamLoader
  {
    #region Members

    /// <summary>
    /// Any extension on the requested name is replaced by this one, so "codes.xml" is looked up as
    /// "codes.enc".
    /// </summary>
    private const string DEFAULTEXTENSION = ".enc";

    #endregion

    #region Methods

    /// <summary>
    /// Wraps the resource stream in a decompressing stream.
    /// </summary>
    /// <param name="stream">The resource stream.</param>
    /// <returns>Decompressing stream or null if there is no resource</returns>
    private static Stream GetResourceStream(Stream stream)
    {
      if (stream == null)
        return null;

      // The resource is assumed to be GZip-compressed, and reading a stream that is not will
      // throw. Disposing the GZipStream also closes the underlying resource stream.
      return new GZipStream(stream, CompressionMode.Decompress);
    }

    /// <summary>
    /// Gets the decompressed stream of the embedded resource.
    /// </summary>
    /// <param name="assembly">The assembly.</param>
    /// <param name="type">The type whose namespace scopes the resource name.</param>
    /// <param name="resourceName">The resource name; its extension is replaced.</param>
    /// <returns>Decompressing stream or null if there is no resource</returns>
    public static Stream GetManifestResourceStream(Assembly assembly, Type type, string resourceName)
    {
      if (Path.HasExtension(resourceName))
        resourceName = Path.ChangeExtension(resourceName, DEFAULTEXTENSION);
      else
        resourceName += DEFAULTEXTENSION;

      // The resource name is scoped by the namespace of the type.
      return GetResourceStream(assembly.GetManifestResourceStream(type, resourceName));
    }

    #endregion
  }
}
