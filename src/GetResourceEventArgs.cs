/*
 * Holds a resource request's type and name; Value stays null until assigned, and Handled defaults
 * to false.
 */
using System;

namespace Solvorio.Resource
{
  public class GetResourceEventArgs : EventArgs
  {
    public GetResourceEventArgs(EResourceType type, string name, bool handled = false)
    {
      Name = name;
      Type = type;
      Handled = handled;
    }
    public bool Handled { get; set; }
    public string Name { get; set; }
    public object Value { get; set; }
    public EResourceType Type { get; set; }
  }
}
