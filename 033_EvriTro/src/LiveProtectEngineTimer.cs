/*
 * Raises ProcessEvents over and over from a one-shot thread-pool timer. The timer is re-armed only
 * after each run finishes, so runs never overlap, and the interval counts from the end of one run
 * to the start of the next. After each run, a stopwatch decides whether the reload interval has
 * passed, and if so it raises ReloadBackupset. Dispose and re-arming share one lock and a flag, so
 * no new timer is created after disposal.
 */
using System;
using System.Diagnostics;
using System.Threading;

using VALSAFEN.Client.Core.Settings;

namespace EvriTro {
	public sealed class LiveProtectEngineTimer : ILiveProtectEngineTimer, IDisposable {
      /// <summary>
      /// Minus one millisecond, which System.Threading.Timer reads as "no period".
      /// </summary>
      public static readonly TimeSpan InfiniteTimeSpan                     = new TimeSpan( 0, 0, 0, 0, -1 ) ;
      private                System.Threading.Timer _processTimer ;
      private readonly       TimeSpan _reloadBackupsetInterval ;
      private readonly       Stopwatch _reloadBackupsetSw = new Stopwatch() ;
      private readonly       TimeSpan _processInterval ;
      private readonly       object _timerLock = new object() ;
      private                bool _disposed ;

      public LiveProtectEngineTimer( TimeSpan processInterval ) {
         int interval = ApplicationSettings.LiveProtectReloadBackupsetInterval ;
         // A setting of zero or less falls back to 15 minutes. For example, 0 gives 15*60*1000 =
         // 900000 ms.
         _reloadBackupsetInterval = TimeSpan.FromMilliseconds( interval <= 0 ? ( 15L * 60 * 1000 ) :interval ) ;
         _processInterval = processInterval ;
         ReInitProcessTimer() ;
      }


      public event Action ProcessEvents ;
      public event Action ReloadBackupset ;
      /// <summary>
      /// Both Force methods raise the event on the caller's thread and do nothing when there are no
      /// subscribers.
      /// </summary>
      public void ForceReloadBackupset() { ReloadBackupset?.Invoke() ; }
      public void ForceProcessEvents() { ProcessEvents?.Invoke() ; }

      public void Dispose() {
         lock ( _timerLock ) {
            _disposed = true ;
            _processTimer?.Dispose() ;
         }
      }

      private void ReInitProcessTimer() {
         lock ( _timerLock ) {
            if ( _disposed )
               return ;
            _processTimer?.Dispose();
            // A due time of _processInterval with an infinite period fires once, and
            // RunProcessEvents then schedules the next firing.
            _processTimer = new System.Threading.Timer(RunProcessEvents, null, (int)_processInterval.TotalMilliseconds, (int)LiveProtectEngineTimer.InfiniteTimeSpan.TotalMilliseconds ) ; // Interval between EndTime and next StartTime; Interval between StartTime and next StartTime
         }
      }
      /// <summary>
      /// Exceptions from handlers are traced and not rethrown. The finally blocks make sure the
      /// timer is re-armed even when ProcessEvents or ReloadBackupset throws.
      /// </summary>
      private void RunProcessEvents( object state ) {
         try {
            // Processing events
            ForceProcessEvents() ;
         } catch ( Exception ex ) {
            Trace.TraceError( ex.ToString() ) ;
         } finally {
            try {
               // Reload backupset with period
               if ( !_reloadBackupsetSw.IsRunning )
                  _reloadBackupsetSw.Restart() ;

               if ( _reloadBackupsetSw.Elapsed > _reloadBackupsetInterval ) {
                  ForceReloadBackupset() ;
                  _reloadBackupsetSw.Restart() ;
               }
            } catch ( Exception ex ) {
               Trace.TraceError( ex.ToString() ) ;
            } finally {
               // Init timer for next operation
               ReInitProcessTimer() ;
            }
         }
      }
   }
}
