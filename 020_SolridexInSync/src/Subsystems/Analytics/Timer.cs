/*
 * Records local wall-clock time at construction and returns the time elapsed since, on each call.
 */
using System;

namespace Solridex.InSync.Subsystems.Analytics
{
  public class Timer
  {
    private DateTime startTime;

    public Timer()
    {
      startTime = DateTime.Now;
    }

    public TimeSpan GetLapsedTime()
    {
      var stopTime = DateTime.Now;

      return (stopTime - startTime);
    }
  }
}
