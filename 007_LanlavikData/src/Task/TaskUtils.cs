/*
 * Maps a DayOfWeek to one bit: Sunday (0) gives 1, Wednesday (3) gives 8.
 */
using System;

namespace Lanlavik.Data.Task
{
   internal static class TaskUtils
   {
      #region Méthodes internes

      internal static int ConvertDayOfWeek(DayOfWeek day)
      {
         return (int)Math.Pow(2, (int)day);
      }
    
      #endregion
   }
}
