/*
 * Gives the program one ResourceManager for the strings and objects embedded under
 * Properties.Resources.
 */
using System;
using System.Resources;

namespace fpv7uploader_teldaria.Properties {
  /// <summary>The program's strings, kept in Resources.resx.</summary>
  internal static class Resources {
    internal static readonly ResourceManager ResourceManager = new ResourceManager("fpv7uploader_teldaria.Properties.Resources", typeof(Resources).Assembly);
  }
}
