/*
 * Treats a string as a resource key, resolved with its arguments by the shared ResourceMgr
 * instance.
 */
using System.Resources;

namespace Solvorio.Resource
{
  public static class BehExtensionMethods
  {
    public static string Translate(this string strToTranslate,
                                   params object[] args)
    {
      return ResourceMgr.Instance().GetString(strToTranslate, args);
    }
  }
}
