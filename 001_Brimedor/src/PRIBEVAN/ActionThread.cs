/*
 * Three helpers each run a delegate on a new thread that the constructor starts. The thread then
 * sets IsDone and calls the optional callback on that worker thread, not Unity's main thread.
 * WaitForComplete yields null until IsDone is set, so a Unity coroutine can poll it once per
 * frame.
 */
using System;
using System.Collections;
using System.Threading;

namespace PRIBEVAN {
	public class ActionThread {
		private bool _isDone;
		private Thread _thread;

		public ActionThread(Action action, Action<bool> callback) {
			RunnerThread = new Thread(
				() => {
					if (action != null) {
						action();
					}

					// IsDone is set before the callback runs, so the callback always receives
					// true.
					_isDone = true;

					if (callback != null) {
						callback(_isDone);
					}
				}
			);

			RunnerThread.Start();
		}

		public bool IsDone { get { return _isDone; } }

		public Thread RunnerThread {
			get {
				return _thread;
			}
			private set {
				_thread = value;
			}
		}

		public IEnumerator WaitForComplete() {
			while (!_isDone) {
				yield return null;
			}
		}
	}

	public class ActionThread<T> {
		private bool _isDone;
		private Thread _thread;

		public ActionThread(Action<T> anExpensiveMethod, T methodParam, Action<bool> callback) {
			RunnerThread = new Thread(
				() => {
					if (anExpensiveMethod != null) {
						anExpensiveMethod(methodParam);
					}

					_isDone = true;

					if (callback != null) {
						callback(_isDone);
					}
				}
			);

			RunnerThread.Start();
		}

		public bool IsDone { get { return _isDone; } }

		public Thread RunnerThread {
			get {
				return _thread;
			}
			private set {
				_thread = value;
			}
		}

		public IEnumerator WaitForComplete() {
			while (!_isDone) {
				yield return null;
			}
		}
	}

	/// <summary>
	/// If the function is null the thread exits before setting IsDone, so WaitForComplete never
	/// ends and the callback is never called; the result reaches only the callback.
	/// </summary>
	public class ActionThread<Input, Output> {
		private bool _isDone;
		private Thread _thread;

		public ActionThread(Func<Input, Output> anExpensiveMethod, Input methodParam, Action<bool, Output> callback) {
			RunnerThread = new Thread(
				() => {
					if (anExpensiveMethod == null) {
						return;
					}

					Output r = anExpensiveMethod(methodParam);

					_isDone = true;

					if (callback != null) {
						callback(_isDone, r);
					}
				}
			);

			RunnerThread.Start();
		}

		public bool IsDone { get { return _isDone; } }

		public Thread RunnerThread {
			get {
				return _thread;
			}
			private set {
				_thread = value;
			}
		}

		public IEnumerator WaitForComplete() {
			while (!_isDone) {
				yield return null;
			}
		}
	}
}
