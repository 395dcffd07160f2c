/*
 * Sends app usage data to App Center Analytics and Crashes. InitializeAsync picks the App Center
 * app ID from the assembly's informational version, applies the user's analytics setting and
 * starts both services. Page, window, event, timing and exception calls each turn their typed
 * arguments into an event name plus a string-to-string property dictionary. They pass it to the
 * private TrackEvent, the only place that calls Analytics.TrackEvent. Public methods with a try
 * block bracket their work with Start and Stop trace events, and methods with a catch write the
 * exception to the trace source instead of rethrowing.
 */
using Solridex.InSync.Common;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using Size = System.Drawing.Size;

namespace Solridex.InSync.Subsystems.Analytics
{
  public class AnalyticsSubsystem
  {
    /// <summary>
    /// App ID used when the informational version is not a plain four-part number.
    /// </summary>
    public const string APP_CENTER_ID_TEST = "<APP_CENTER_TEST_APP_SECRET>";
    /// <summary>
    /// App ID chosen when the version matches the four-part pattern checked in InitializeAsync.
    /// </summary>
    public const string APP_CENTER_ID_PROD = "<APP_CENTER_PROD_APP_SECRET>";
    private readonly TraceSource traceSource;

    public AnalyticsSubsystem()
    {
      // Named after the runtime type's full name, so trace listeners configured under that name
      // receive this class's output.
      traceSource = new TraceSource(GetType().FullName);
    }

    public async Task InitializeAsync()
    {
      traceSource.TraceEvent(TraceEventType.Start, 0, "InitializeAsync");

      try
      {
        // A missing informational version attribute throws here and is logged by the catch below,
        // leaving App Center unstarted.
        var appVersion = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
        var r = new Regex(@"^(\d+)\.(\d+)\.(\d+)\.(\d+)\)?$");

        var appCenterID = APP_CENTER_ID_TEST;

        if (r.IsMatch(appVersion))
        {
          appCenterID = APP_CENTER_ID_PROD;
        }

        // The user's EnableAnalytics setting is applied before Start runs.
        await AppCenter.SetEnabledAsync(Settings.Default.EnableAnalytics);

        AppCenter.LogLevel = Microsoft.AppCenter.LogLevel.Info;

        // Starts both Analytics and Crashes under the chosen ID; the tracking methods below send
        // through these two services.
        AppCenter.Start(appCenterID, typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Crashes));
      }
      catch (Exception ex)
      {
        traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("An error occurred during Analytics Subsystem initialization: {0}", ex));
      }
      finally
      {
        traceSource.TraceEvent(TraceEventType.Stop, 0);
      }
    }

    public void TrackWindow(AnalyticsPages page, Window window)
    {
      // Width and Height are doubles truncated toward zero by the cast, e.g. 1024.6 becomes 1024.
      Size size = new Size((int)window.Width, (int)window.Height);

      TrackPage(page, size);
    }

    /// <summary>
    /// Leaving size null makes the private overload log an error and send no event, so a size must
    /// be given for a page to be recorded.
    /// </summary>
    public void TrackPage(AnalyticsPages page, Size? size = null)
    {
      traceSource.TraceEvent(TraceEventType.Start, 0, "TrackPage");

      try
      {
        var pageTitle = page.GetTitle();

        TrackPage(pageTitle, size);
      }
      catch (Exception ex)
      {
        traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("An error occurred while tracking a page: {0}", ex));
      }
      finally
      {
        traceSource.TraceEvent(TraceEventType.Stop, 0);
      }
    }

    private void TrackPage(string pageTitle, Size? size)
    {
      try
      {
        // A null size is turned into an exception so the catch below logs it instead of sending an
        // event without a view port.
        if (size == null)
        {
          throw new InvalidOperationException("Screen view port size was null");
        }

        // The view port text comes from System.Drawing.Size.ToString, e.g. "{Width=800,
        // Height=600}".
        var screenProperties = new Dictionary<string, string>
            {
                {"Screen Name", pageTitle },
                {"View Port", size.ToString()}
            };

        // Every page view goes out under the one event name "Screen View"; the page is told apart
        // only by the "Screen Name" property.
        TrackEvent("Screen View", screenProperties);
      }
      catch (Exception ex)
      {
        traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("An error occurred while tracking a page: {0}", ex));
      }
    }

    public void TrackEvent(AnalyticsEvents eventName, AnalyticsPropertyKeys propertyKey, AnalyticsLabels label)
    {
      traceSource.TraceEvent(TraceEventType.Start, 0, "TrackEvent");

      try
      {
        // The event carries exactly one property, named by the property key with the label as its
        // value.
        var properties = new Dictionary<string, string>
            {
                { propertyKey.GetName(), label.GetName() }
            };

        TrackEvent(eventName.GetName(), properties);
      }
      catch (Exception ex)
      {
        traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("An error occurred while tracking an event: {0}", ex));
      }
      finally
      {
        traceSource.TraceEvent(TraceEventType.Stop, 0);
      }
    }

    private void TrackEvent(string eventName, Dictionary<string, string> properties)
    {
      try
      {
        // App Center failures are logged here, so the public callers' catch blocks only see
        // failures from building names and properties.
        Microsoft.AppCenter.Analytics.Analytics.TrackEvent(eventName, properties);
      }
      catch (Exception ex)
      {
        traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("An error occurred while tracking an event: {0}", ex));
      }
    }

    public void TrackTiming(Timer timer, string eventName, string labelName)
    {
      var lapsedTime = timer.GetLapsedTime();

      TrackTiming(lapsedTime, eventName, labelName);
    }

    public void TrackTiming(TimeSpan time, string eventName, string labelName)
    {
      traceSource.TraceEvent(TraceEventType.Start, 0, "TrackTiming");

      try
      {
        // If user time is not greater than one 1/1000th of a second then we will default to 1 millisecond
        var minTime = TimeSpan.FromMilliseconds(1);

        // Negative or sub-millisecond durations are raised to 1 ms.
        if (time < minTime)
        {
          time = minTime;
        }

        // Only the bucket label is sent, never the raw duration; e.g. 7.5 s is sent as "5 - 10".
        var labelValue = GetUserTimingLabelValue(time);

        // The caller's label name becomes the property key and the bucket its value.
        var properties = new Dictionary<string, string>
            {
                { labelName, labelValue }
            };

        TrackEvent(eventName, properties);
      }
      catch (Exception ex)
      {
        traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("An error occurred while tracking an event: {0}", ex));
      }
      finally
      {
        traceSource.TraceEvent(TraceEventType.Stop, 0);
      }
    }

    public void TrackException(Exception analyticsException)
    {
      traceSource.TraceEvent(TraceEventType.Start, 0, "TrackException");

      try
      {
        // The exception's type name becomes the property key, e.g. "IOException".
        string exceptionSource = analyticsException.GetType().Name;
        string exceptionLocationDetails;

        // Location falls back from the throwing method's name, to the full stack trace, to
        // "Unknown" for an exception that was never thrown.
        if (analyticsException.TargetSite != null)
        {
          exceptionLocationDetails = analyticsException.TargetSite.Name;
        }
        else if (analyticsException.StackTrace != null)
        {
          exceptionLocationDetails = analyticsException.StackTrace;
        }
        else
        {
          exceptionLocationDetails = "Unknown";
        }

        var eventName = AnalyticsEvents.Exceptions.GetName();

        var properties = new Dictionary<string, string>
            {
                {exceptionSource, exceptionLocationDetails}
            };

        // Two events are sent: a compact one keyed by type under the Exceptions event name, then a
        // detailed "Exception" event holding the full text.
        TrackEvent(eventName, properties);

        // Marked non-fatal, which separates these reports from TrackUnhandledException's.
        var exceptionProperties = new Dictionary<string, string>()
            {
                { "Description", analyticsException.ToString() },
                { "Is Fatal", "false" }
            };

        TrackEvent("Exception", exceptionProperties);
      }
      catch (Exception ex)
      {
        traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("An error occurred while tracking an event: {0}", ex));
      }
      finally
      {
        traceSource.TraceEvent(TraceEventType.Stop, 0);
      }
    }

    public void TrackUnhandledException(Exception analyticsException)
    {
      traceSource.TraceEvent(TraceEventType.Start, 0, "TrackUnhandledException");

      try
      {
        string exceptionSource = analyticsException.GetType().Name;
        string exceptionLocationDetails;

        if (analyticsException.TargetSite != null)
        {
          if (analyticsException.TargetSite.DeclaringType != null)
          {
            // Unlike TrackException, the declaring type is prefixed, e.g. "Worker.Run" rather than
            // "Run".
            exceptionLocationDetails = analyticsException.TargetSite.DeclaringType.Name + "." + analyticsException.TargetSite.Name;
          }
          else
          {
            exceptionLocationDetails = analyticsException.TargetSite.Name;
          }
        }
        else if (analyticsException.StackTrace != null)
        {
          exceptionLocationDetails = analyticsException.StackTrace;
        }
        else
        {
          exceptionLocationDetails = "Unknown";
        }

        var eventName = AnalyticsEvents.Exceptions.GetName();

        var properties = new Dictionary<string, string>
            {
                {exceptionSource, exceptionLocationDetails}
            };

        TrackEvent(eventName, properties);

        // Also reported to Crashes as an error, which TrackException does not do.
        Crashes.TrackError(analyticsException);

        // "Is Fatal" is "true" here so these reports can be told apart from handled ones.
        var exceptionProperties = new Dictionary<string, string>()
            {
                { "Description", analyticsException.ToString() },
                { "Is Fatal", "true" }
            };

        TrackEvent("Exception", exceptionProperties);
      }
      catch (Exception ex)
      {
        traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("An error occurred while tracking an event: {0}", ex));
      }
      finally
      {
        traceSource.TraceEvent(TraceEventType.Stop, 0);
      }
    }

    /// <summary>
    /// Upper bounds are inclusive: exactly 5 s gives "0 - 5", 5.001 s gives "5 - 10", exactly 60 s
    /// gives "10 - 60", and anything over an hour gives "3600+".
    /// </summary>
    private string GetUserTimingLabelValue(TimeSpan time)
    {
      string labelValue;

      if (time.TotalSeconds <= 5)
      {
        labelValue = "0 - 5";
      }
      else if (time.TotalSeconds > 5 && time.TotalSeconds <= 10)
      {
        labelValue = "5 - 10";
      }
      else if (time.TotalSeconds > 10 && time.TotalSeconds <= 60)
      {
        labelValue = "10 - 60";
      }
      else if (time.TotalSeconds > 60 && time.TotalSeconds <= 600)
      {
        labelValue = "60 - 600";
      }
      else if (time.TotalSeconds > 600 && time.TotalSeconds <= 3600)
      {
        labelValue = "600 - 3600";
      }
      else
      {
        labelValue = "3600+";
      }

      return labelValue;
    }
  }
}
