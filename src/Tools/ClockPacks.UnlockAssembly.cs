using System;
using System.Reflection;

namespace BraveRel.Tools
{
   public partial class ClockPacks
   {
      /// <summary>
      /// Tells a licensed clock pack it is unlocked: every public static bool g_bUnlocked of its
      /// types is set, the way the program keeps its own unlock flags.
      /// </summary>
      void UnlockAssembly(Assembly asm)
      {
         foreach(Type t in asm.GetExportedTypes())
         {
            FieldInfo fi = t.GetField("g_bUnlocked", BindingFlags.Public | BindingFlags.Static);
            if(fi != null && fi.FieldType == typeof(bool))
            {
               fi.SetValue(null, true);
            }
         }
      }
   }
}
