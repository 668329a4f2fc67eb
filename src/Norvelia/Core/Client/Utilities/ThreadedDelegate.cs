using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.Threading;
using System;
using Norvelia.Core.Client.Modules;
using Norvelia.Core.Shared.Utilities;

/// <summary>
/// Provides a way to execute any function you desire on a separate thread.
/// </summary>
namespace Norvelia.Core.Client.Utilities {
  /// <summary>
  /// Component that owns one background worker thread and the main-thread queues. Work handed to
  /// the worker runs in FIFO order, and results come back through the main-thread queue, which is
  /// drained in FixedUpdate.
  /// </summary>
  public class ThreadedDelegate : MonoBehaviour {
    /// <summary>
    /// Pooled handle for a delayed, next-frame or repeating action. Once a routine finishes or is
    /// cancelled it goes back to the pool and its fields are reset, so a caller must not keep using
    /// the handle afterwards.
    /// </summary>
    public class CancelableRoutine : IPooledObject // more performant in general to cache CancelableRoutine instance, set its unique properties, and then start it with some of the ThreadedDelegate.Execute___ methods that provide the CancelableRoutine variable to us.
    {
      public bool canceled { get; set; }
      public Coroutine routine { get; set; }
      public Action action { get; set; }
      public float duration { get; set; }
      public string tag { get; set; } // used to cancel routines where TagToCancel is equal to this

      public float restartTime { get; set; }
      public bool restarted { get; set; }
      public bool ignoreTimeScale { get; set; }
      public float invokeTime { get; set; }
      public bool isPooled { get; set; }

      public void Cancel() {
        canceled = true;
      }

      /// <summary>
      /// Moves the deadline to duration seconds from now. Only Update and the scaled coroutine read
      /// invokeTime, and for those paths the restarted flag makes the running coroutine wait again.
      /// </summary>
      public void Restart() {
        restarted = true;
        restartTime = Time.time;
        invokeTime = restartTime + duration;
      }

      public void OnPoppedFromPool() {}

      /// <summary>
      /// Resets every field so a reused instance cannot carry over an old action, tag or cancel
      /// flag.
      /// </summary>
      public void OnPushedToPool() {
        canceled = false;
        routine = null;
        action = null;
        duration = 0;
        tag = string.Empty;
        restartTime = 0;
        restarted = false;
        ignoreTimeScale = false;
        invokeTime = 0;
      }
    }

    public static ThreadedDelegate _singleton;
    const int methodFailAllowance = 10;
    static Thread workerThread;
    class UpdateFunction {
      public Func<bool> function;
      public int failureCount;
    }
    static ThreadSafeQueue<Action> workerThreadInvoke = new ThreadSafeQueue<Action>();
    static ThreadSafeQueue<Action> mainThreadInvoke = new ThreadSafeQueue<Action>();
    static HashSet<CancelableRoutine> runningRoutines = new HashSet<CancelableRoutine>();
    static ThreadStart workerThreadStart;

    List<UpdateFunction> functions = new List<UpdateFunction>(20);
    List<UpdateFunction> fixedFunctions = new List<UpdateFunction>(20);
    List<UpdateFunction> lateFunctions = new List<UpdateFunction>(20);
    List<CancelableRoutine> waitingRoutines = new List<CancelableRoutine>(20);

    public static ThreadedDelegate Instance {
      get {
        // Lazily creates the instance. If Manager.instance exists, the component lives on its
        // GameObject; otherwise a standalone object is made that survives scene loads.
        if (_singleton == null) {
          if (Modules.Manager.instance == null) {
            // we create a ThreadedDelegate GameObject and attach this script on its own if the ThreadedDelegate does not exist in scene
            GameObject threader = new GameObject("Threader");
            DontDestroyOnLoad(threader);
            _singleton = threader.AddComponent<ThreadedDelegate>();
          }
          // we ensure that the ThreadedDelegate is attached to the Manager always
          else {
            _singleton = Modules.Manager.instance.gameObject.GetComponent<ThreadedDelegate>();
            if (_singleton == null)
              _singleton = Modules.Manager.instance.gameObject.AddComponent<ThreadedDelegate>();
          }
        }
        return _singleton;
      }
    }

    /// <summary>
    /// The first Awake starts the worker thread; an extra instance shares it, as it shares the
    /// static queues, so no earlier thread is left running.
    /// </summary>
    void Awake() {
      // We should only ever have one instance of this class.
      if (workerThreadStart == null)
        workerThreadStart = WorkerThreadUpdate;
      if (workerThread == null) {
        workerThread = new Thread(workerThreadStart); // set the main worker thread.
        workerThread.Start();
      }
      // Sets the pool up with methodFailAllowance (10) as its size argument.
      ObjectPool<CancelableRoutine>.InitPool(methodFailAllowance);
    }

    void Update() {
      // Run execution loops.
      for (int i = functions.Count - 1; i >= 0; i--) {
        if (!ExecuteUpdateFunction(functions[i]))
          functions.RemoveAt(i);
      }

      // Time is sampled once per frame, so every routine due in the same frame is compared against
      // the same value.
      float time = Time.time;
      // Check all running routines
      for (int i = waitingRoutines.Count - 1; i >= 0; i--) {
        CancelableRoutine routine = waitingRoutines[i];
        // The routine has been cancelled or should be cleaned up and doesn't have to be invoked.
        if (routine.canceled) {
          waitingRoutines.RemoveAt(i);
          // clean up the CancelableRoutine
          runningRoutines.Remove(routine);
          ObjectPool<CancelableRoutine>.Return(routine);
          continue;
        }
        // invokeTime is scaled time. For example, if Time.time is 10 and duration is 2, the
        // routine fires on the first frame where Time.time >= 12.
        if (time >= routine.invokeTime) {
          try {
            if (routine.action != null)
              routine.action?.Invoke();
          }
          catch (Exception ex) {
            Debug.LogException(ex);
          }
          // clean up the CancelableRoutine
          waitingRoutines.RemoveAt(i);
          runningRoutines.Remove(routine);
          ObjectPool<CancelableRoutine>.Return(routine);
        }
      }
    }

    void FixedUpdate() {
      for (int i = fixedFunctions.Count - 1; i >= 0; i--) {
        if (!ExecuteUpdateFunction(fixedFunctions[i]))
          fixedFunctions.RemoveAt(i);
      }

      // Drains everything that was queued at this moment, including items added while draining. An
      // exception from one action escapes FixedUpdate and leaves the rest for the next step.
      while (mainThreadInvoke.CountSafe > 0) {
        Action action = mainThreadInvoke.DequeueSafe();
        if (action != null) {
          action.Invoke();
        }
        else {
          Debug.LogWarning("Null action in main thread queue");
        }
      }
    }

    void LateUpdate() {
      for (int i = lateFunctions.Count - 1; i >= 0; i--) {
        if (!ExecuteUpdateFunction(lateFunctions[i]))
          lateFunctions.RemoveAt(i);
      }
    }

    /// <summary>
    /// Returns false to remove the function. That happens when the function itself returns false,
    /// or after its 10th thrown exception. Before that limit an exception is logged and the
    /// function keeps running.
    /// </summary>
    bool ExecuteUpdateFunction(UpdateFunction func) {
      string profilerSampleName = string.Format("ThreadedDelegate.Function = {0}", func.function.Method.Name);
      try {
        return func.function();
      }
      catch (Exception e) {
        Debug.LogException(e);
        func.failureCount++;
        if (func.failureCount >= methodFailAllowance) {
          Debug.LogErrorFormat("Method {0} failed {1} times, removing from update", func.function.Method.Name,
            methodFailAllowance);
          return false;
        }
        return true;
      }
      finally {
      }
    }

    private void OnDestroy() {
      OnApplicationQuit();
    }

    /// <summary>
    /// Aborts the worker thread, which interrupts any action that is mid-run.
    /// </summary>
    void OnApplicationQuit() {
      // We should only ever have one instance of this class.
      if (workerThread != null) {
        workerThread.Abort();
        workerThread = null;
      }
    }

    void DrawDebug(StringBuilder sb) {
      sb.AppendLine(string.Format("Running Routines: {0}", runningRoutines.Count));
      sb.AppendLine(string.Format("Running Functions: {0}", functions.Count));
      sb.AppendLine(string.Format("Running Fixed Functions: {0}", fixedFunctions.Count));
      sb.AppendLine(string.Format("Running Late Functions: {0}", lateFunctions.Count));
      sb.AppendLine(string.Format("Waiting Routines: {0}", waitingRoutines.Count));
    }

    public static void Init() {
    }

    /// <summary>
    /// Ensure that an action is ran on the main Unity thread.
    /// </summary>
    public static void InvokeOnMainThread(Action action) {
      mainThreadInvoke.EnqueueSafe(action);
    }

    /// <summary>
    /// Execute a Func and collect it's result to execute on the main thread. Useful for things like File IO or requests
    /// </summary>
    /// <param name="pushToFront">If push to front is true, the action will be executed before anything that was in the execution queue previously.</param>
    public static void ExecuteOnThread<T>(Func<T> action, Action<T> onComplete, bool pushToFront = false) {
      PooledList<Action> actionList = null;
      // this will cause frame lag and will likely reduce performance. Only use this is you need something to be executed now.
      if (pushToFront) {
        actionList = PooledList<Action>.Get(workerThreadInvoke.CountSafe);
        while (workerThreadInvoke.CountSafe > 0) {
          // The worker may take the last action between the count and this dequeue.
          Action queued = workerThreadInvoke.DequeueSafe();
          if (queued != null)
            actionList.Add(queued);
        }
      }

      // The result is delivered through the main-thread queue. If action throws, the exception is
      // logged and onComplete is never called.
      workerThreadInvoke.EnqueueSafe(() => {
        try {
          T result = action();
          InvokeOnMainThread(() => onComplete(result));
        }
        catch (Exception e) {
          Debug.LogException(e);
        }
      });

      if (pushToFront) {
        // put back more important actions
        for (int i = 0; i < actionList.Count; i++) {
          workerThreadInvoke.EnqueueSafe(actionList[i]);
        }
        actionList.ReturnToPool(false);
      }
    }

    /// <summary>
    /// Execute an action on the worker thread
    /// </summary>
    public static void ExecuteOnThread(Action action) {
      workerThreadInvoke.EnqueueSafe(action);
    }

    /// <summary>
    /// This ensures that a function is executed every frame in the Update() loop. This is as efficient as Update, but slightly faster since we are caching all delegates.
    /// </summary>
    public static void ExecuteUpdateLoop(Func<bool> function) {
      // The same delegate can be added more than once. CancelUpdateLoop removes every copy.
      Instance.functions.Add(new UpdateFunction {function = function});
    }

    /// <summary>
    /// Matches by delegate equality, so a lambda has to be cancelled with the same delegate
    /// instance that was added.
    /// </summary>
    public static void CancelUpdateLoop(Func<bool> function) {
      for (int i = Instance.functions.Count - 1; i >= 0; i--) {
        if (Instance.functions[i].function == function) {
          Instance.functions.RemoveAt(i);
        }
      }
    }

    /// <summary>
    /// This ensures that a function is executed every frame in the FixedUpdate() loop. This is as efficient as Update, but slightly faster since we are caching all delegates.
    /// </summary>
    public static void ExecuteFixedUpdateLoop(Func<bool> function) {
      Instance.fixedFunctions.Add(new UpdateFunction {function = function});
    }

    /// <summary>
    /// This ensures that a function is executed every frame in the LateUpdate() loop. This is as efficient as Update, but slightly faster since we are caching all delegates.
    /// </summary>
    public static void ExecuteLateUpdateLoop(Func<bool> function) {
      Instance.lateFunctions.Add(new UpdateFunction {function = function});
    }

    /// <summary>
    /// Execute a callback after another routine has finished execution.
    /// </summary>
    public static void ExecuteAfterRoutine(Coroutine waitRoutine, Action action) {
      Instance.StartCoroutine(Instance.WaitRoutine(waitRoutine, action));
    }

    /// <summary>
    /// Execute a coroutine using the ThreadedDelegate instance
    /// </summary>
    public static void ExecuteRoutine(IEnumerator coroutine) {
      Instance.StartCoroutine(coroutine);
    }

    /// <summary>
    /// Execute an action every tickRate until we reach totalTime of accrued execution
    /// </summary>
    /// <param name="totalTime">The amount of accrued execution. If 0, will execute forever</param>
    /// <param name="tickRate">delta time each tick</param>
    /// <param name="ignoreTimescale">If ignore timescale is true, this will execute independent of Time.timeScale</param>
    public static CancelableRoutine ExecuteTick(float totalTime, float tickRate, Action action,
      string tag = null, bool ignoreTimescale = false) {
      // totalTime 0 means the tick repeats until cancelled. tickRate is both the wait between
      // calls and the amount added to elapsed time each tick.
      CancelableRoutine routineData = ObjectPool<CancelableRoutine>.Get(true);
      routineData.canceled = false;
      routineData.action = action;
      routineData.duration = tickRate;
      routineData.tag = tag;
      routineData.ignoreTimeScale = ignoreTimescale;
      routineData.routine = Instance.StartCoroutine(Instance.RoutineTick(routineData, totalTime));
      runningRoutines.Add(routineData);
      return routineData;
    }

    /// <summary>
    /// Execute an action on the next frame
    /// </summary>
    public static CancelableRoutine ExecuteNextFrame(Action action, string tag = null) {
      CancelableRoutine routineData = ObjectPool<CancelableRoutine>.Get(true);
      routineData.canceled = false;
      routineData.action = action;
      routineData.duration = 0;
      routineData.tag = tag;
      // The deadline is one deltaTime ahead. With a long previous frame, the next frame's
      // Time.time may still fall short, and firing then slips by a frame.
      routineData.invokeTime = Time.time + Time.deltaTime;
      Instance.waitingRoutines.Add(routineData);
      runningRoutines.Add(routineData);
      return routineData;
    }

    /// <summary>
    /// Execute an action after waitDuration has elapsed.
    /// </summary>
    public static CancelableRoutine ExecuteDelayed(float waitDuration, Action action, string tag = null, bool ignoreTimescale = false) {
      CancelableRoutine routine = ObjectPool<CancelableRoutine>.Get(true);
      routine.canceled = false;
      routine.action = action;
      routine.duration = waitDuration;
      routine.tag = tag;
      routine.ignoreTimeScale = ignoreTimescale;
      // Scaled delays are polled in Update. Unscaled delays use a coroutine on
      // realtimeSinceStartup.
      if (!ignoreTimescale) {
        routine.invokeTime = Time.time + routine.duration;
        Instance.waitingRoutines.Add(routine);
      }
      else {
        routine.routine = Instance.StartCoroutine(Instance.RoutineNoTimescale(routine));
      }
      runningRoutines.Add(routine);
      return routine;
    }

    /// <summary>
    /// Cancels all routines with the given tag. That tag is defined as an optional parameter in most methods such as ExecuteTick and ExecuteDelayed. If null is passed, no routines will be cancelled.
    /// </summary>
    public static void CancelAll(string tagToCancel) {
      // Routines registered without a tag cannot be cancelled here.
      if (string.IsNullOrEmpty(tagToCancel)) {
        Debug.LogWarning("Routines with a null tag object cannot be cancelled with this method.");
        return;
      }
      // Only sets the flag. The routine is removed and pooled later by its own loop.
      foreach (var item in runningRoutines) {
        if (tagToCancel == item.tag)
          item.Cancel();
      }
    }

    IEnumerator Routine(CancelableRoutine routine) {
      yield return Yielders.Seconds(routine.duration);
      // Restart the routine if it should be restarted
      while (routine.restarted && !routine.canceled) {
        // Finish up after remaining duration
        float restartedDuration = Time.time - routine.restartTime;
        float remainingDuration = routine.duration - restartedDuration;
        routine.restarted = false;
        yield return Yielders.Seconds(remainingDuration);
      }
      if (!routine.canceled) {
        try {
          if (routine.action != null)
            routine.action?.Invoke();
        }
        catch (Exception ex) {
          Debug.LogException(ex);
        }
      }
      // clean up the CancelableRoutine
      runningRoutines.Remove(routine);
      ObjectPool<CancelableRoutine>.Return(routine);
    }

    IEnumerator RoutineNoTimescale(CancelableRoutine routine) {
      float startTime = Time.realtimeSinceStartup;
      // Cancelling does not stop this wait. The routine still sleeps its full duration before it
      // checks canceled.
      while (Time.realtimeSinceStartup - startTime < routine.duration) {
        // Restart the routine if it should be restarted.
        if (routine.restarted) {
          routine.restarted = false;
          startTime = Time.realtimeSinceStartup;
        }
        yield return null;
      }
      if (!routine.canceled) {
        try {
          if (routine.action != null)
            routine.action?.Invoke();
        }
        catch (Exception ex) {
          Debug.LogException(ex);
        }
      }
      // clean up the CancelableRoutine
      runningRoutines.Remove(routine);
      ObjectPool<CancelableRoutine>.Return(routine);
    }

    IEnumerator NextFrameRoutine(CancelableRoutine routine) {
      yield return null;
      if (!routine.canceled) {
        try {
          if (routine.action != null)
            routine.action?.Invoke();
        }
        catch (Exception ex) {
          Debug.LogException(ex);
        }
      }
      // clean up the CancelableRoutine
      runningRoutines.Remove(routine);
      ObjectPool<CancelableRoutine>.Return(routine);
    }

    IEnumerator WaitRoutine(Coroutine waitRoutine, Action action) {
      yield return waitRoutine;
      action();
    }

    IEnumerator RoutineTick(CancelableRoutine routine, float totalTime) {
      float elapsedTime = 0;
      // 0 is treated as running forever. elapsedTime can never reach float.MaxValue through
      // additions.
      if (totalTime == 0)
        totalTime = float.MaxValue;
      while (elapsedTime < totalTime && !routine.canceled) {
        if (routine.ignoreTimeScale) {
          float startTime = Time.realtimeSinceStartup;
          while (Time.realtimeSinceStartup - startTime < routine.duration) {
            yield return null;
          }
        }
        else {
          yield return Yielders.Seconds(routine.duration);
        }
        try {
          if (!routine.canceled)
            routine.action();
        }
        catch (Exception ex) {
          Debug.LogException(ex);
        }
        // Restart a routine if it should be restarted
        if (routine.restarted) {
          routine.restarted = false;
          elapsedTime = 0;
        }
        // accrue the duration value from this frame into elapsed time
        elapsedTime += routine.duration;
      }
      // clean up the CancelableRoutine
      runningRoutines.Remove(routine);
      ObjectPool<CancelableRoutine>.Return(routine);
    }

    static void WorkerThreadUpdate() {
      // Polls the queue about every millisecond. An exception abandons the current drain, and the
      // loop continues on the next pass.
      while (true) {
        try {
          while (workerThreadInvoke.CountSafe > 0) {
            Action action = workerThreadInvoke.DequeueSafe();
            if (action != null) {
              action.Invoke();
            }
            else {
              Debug.LogWarning("Null action in worker thread queue");
            }
          }
        }
        catch (Exception ex) {
          Debug.LogException(ex);
        }
        // phase check
        Thread.Sleep(1);
      }
    }
  }
}
