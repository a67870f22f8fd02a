/*
 * Keeps an IMAP connection in IDLE until a line arrives or StopIdle is called, and reissues IDLE
 * whenever the timeout elapses first. Idle sends IDLE, starts a background timer thread, and reads
 * the reply through an IdleResponse whose per-line callback is StopIdle; when the timer fires, it
 * sends DONE and marks a restart. A lock around sending and _status makes DONE go out only while
 * an IDLE is in progress.
 */
using System;
using System.Threading;
using Limilabs.Client.IMAP.Response;
using Limilabs.Infrastructure;

namespace Limilabs.Client.IMAP.Idle
{
  class IdleHandler
  {
    readonly Imap _imap;
    IdleStatus _status;
    TimeSpan _previousTimeout;
    ManualResetEvent _timeoutStopEvent;
    Thread _timeoutThread;

    public IdleHandler(Imap imap)
    {
      _imap = imap;
    }

    /// <summary>
    /// Set the IMAP connection to idle mode.
    /// </summary>
    /// <param name="timeout">Idle mode will end after this time elapses.</param>
    internal void Idle(TimeSpan timeout)
    {
      try
      {
        // A long receive timeout keeps the blocking read open for the whole idle period; the
        // previous value is restored in the finally block.
        SetTimeout(TimeSpan.FromDays(10));

        do
        {
          ImapResponse continueResponse;
          lock (this)
          {
            _status = IdleStatus.InProgress;

            continueResponse = _imap.SendContinueCommand("IDLE");
          }

          StartTimeoutThread(timeout);

          ImapResponse response;
          try
          {
            response = new IdleResponse(continueResponse.Tag, StopIdle);
            response.Read(_imap.Stream);
          }
          finally
          {
            StopTimeoutThread();
          }

          // Lines received during IDLE update the current folder's status. The loop repeats only
          // when the timer, not StopIdle, ended the idle.
          var folderStatus = new FolderStatusResponse(response);
          folderStatus.Process(_imap.CurrentFolder);
        } while (_status == IdleStatus.Restart);
      }
      finally
      {
        RestoreTimeout();
        _status = IdleStatus.NoIdle;
      }
    }

    void StopTimeoutThread()
    {
      _timeoutStopEvent.Set();
      _timeoutThread.Join();
    }

    void StartTimeoutThread(TimeSpan timeout)
    {
      _timeoutStopEvent = new ManualResetEvent(false);
      _timeoutThread = new Thread(delegate()
      {
        // Wakes either when the timeout elapses or when StopTimeoutThread signals; DoneIdle acts
        // only if the IDLE is still in progress.
        _timeoutStopEvent.WaitOne(timeout);
        if (_imap.Connected)
          DoneIdle();
      });
      _timeoutThread.IsBackground = true;
      _timeoutThread.Start();
    }

    void SetTimeout(TimeSpan timeout)
    {
      _previousTimeout = _imap.ReceiveTimeout;
      _imap.ReceiveTimeout = timeout;
    }

    void RestoreTimeout()
    {
      if (_imap.Connected)
        _imap.ReceiveTimeout = _previousTimeout;
    }

    void DoneIdle()
    {
      lock (this)
      {
        if (_status == IdleStatus.InProgress)
        {
          _imap.Send("DONE");
          _status = IdleStatus.Restart;
        }
      }
    }

    /// <summary>
    /// Cancels the idle mode by sending the DONE command to server.
    /// </summary>
    public void StopIdle()
    {
      lock (this)
      {
        if (_status == IdleStatus.InProgress)
          _imap.Send("DONE");

        _status = IdleStatus.ShouldStop;
      }
    }
  }
}
