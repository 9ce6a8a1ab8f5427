// Stand-in for UnityEngine (engine stub): Debug, writing to the console and feeding Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public static partial class Debug
	{
		/// <summary>True in this stand-in: the game runs as a development build.</summary>
		public static bool isDebugBuild = true;

		public static void Log(object message) { Write(LogType.Log, message, null); }
		public static void Log(object message, Object context) { Write(LogType.Log, message, context); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, context); }
		public static void LogError(object message) { Write(LogType.Error, message, null); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message, context); }

		public static void LogException(Exception exception) { LogException(exception, null); }
		public static void LogException(Exception exception, Object context)
		{
			string text = exception == null ? "null" : exception.GetType().Name + ": " + exception.Message;
			string stack = exception == null ? string.Empty : (exception.StackTrace ?? string.Empty);
			// As Unity's console does, the inner exceptions follow with their own traces.
			for (Exception inner = exception == null ? null : exception.InnerException; inner != null; inner = inner.InnerException)
			{
				stack += "\n ---> " + inner.GetType().Name + ": " + inner.Message + "\n" + inner.StackTrace;
			}
			Emit(LogType.Exception, text, stack);
		}

		public static void Assert(bool condition)
		{
			if (!condition)
				Write(LogType.Assert, "Assertion failed", null);
		}

		public static void Assert(bool condition, object message)
		{
			if (!condition)
				Write(LogType.Assert, message, null);
		}

		// Lines and rays are only shown in the editor's scene view: nothing is drawn here.
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

		static void Write(LogType type, object message, Object context)
		{
			string text = message == null ? "Null" : message.ToString();
			string stack = type == LogType.Log || !Application.HasLogListeners ? string.Empty : Environment.StackTrace;
			Emit(type, text, stack);
		}

		static void Emit(LogType type, string text, string stackTrace)
		{
			switch (type)
			{
				case LogType.Log:
					Console.Out.WriteLine(text);
					break;
				case LogType.Warning:
					Console.Out.WriteLine("Warning: " + text);
					break;
				case LogType.Exception:
					// As the player log does, an exception comes with its stack trace.
					Console.Error.WriteLine(type + ": " + text + (string.IsNullOrEmpty(stackTrace) ? string.Empty : "\n" + stackTrace));
					break;
				default:
					Console.Error.WriteLine(type + ": " + text);
					break;
			}
			Application.RaiseLogMessage(text, stackTrace, type);
		}
	}
}
