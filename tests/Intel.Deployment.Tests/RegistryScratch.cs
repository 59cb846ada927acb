using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace Intel.Deployment.Tests
{
  /// <summary>
  /// Writes values under HKLM and puts back what was there on Dispose: the keys it created are
  /// deleted, and the values it set in keys that were there are restored or deleted.
  /// </summary>
  public class RegistryScratch : IDisposable
  {
    readonly List<string> createdKeys = new List<string>();
    readonly List<Action> restores = new List<Action>();

    public void Write(string path, params object[] namesAndValues)
    {
      using (var existing = Registry.LocalMachine.OpenSubKey(path))
      {
        for (int i = 0; existing != null && i < namesAndValues.Length; i += 2)
        {
          var name = (string)namesAndValues[i];
          var old = existing.GetValue(name);
          var kind = old == null ? RegistryValueKind.Unknown : existing.GetValueKind(name);
          restores.Insert(0, () =>
          {
            using (var key = Registry.LocalMachine.OpenSubKey(path, true))
            {
              if (old == null)
                key.DeleteValue(name, false);
              else
                key.SetValue(name, old, kind);
            }
          });
        }
      }

      // The shortest missing part of the path is the key to delete.
      var parts = path.Split('\\');
      for (int count = 1; count <= parts.Length; count++)
      {
        var prefix = string.Join(@"\", parts.Take(count));
        using (var existing = Registry.LocalMachine.OpenSubKey(prefix))
        {
          if (existing == null)
          {
            createdKeys.Add(prefix);
            break;
          }
        }
      }

      using (var key = Registry.LocalMachine.CreateSubKey(path))
      {
        for (int i = 0; i < namesAndValues.Length; i += 2)
        {
          key.SetValue((string)namesAndValues[i], namesAndValues[i + 1]);
        }
      }
    }

    public void Dispose()
    {
      restores.ForEach(restore => restore());
      createdKeys.ForEach(path => Registry.LocalMachine.DeleteSubKeyTree(path, false));
    }
  }
}
