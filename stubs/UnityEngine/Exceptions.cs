// Stand-in for UnityEngine (engine stub): the engine's exception types.
using System;

namespace UnityEngine
{
	public partial class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
		public UnityException(string message, Exception innerException) : base(message, innerException) { }
	}

	public partial class MissingReferenceException : Exception
	{
		public MissingReferenceException() { }
		public MissingReferenceException(string message) : base(message) { }
		public MissingReferenceException(string message, Exception innerException) : base(message, innerException) { }
	}

	public partial class MissingComponentException : Exception
	{
		public MissingComponentException() { }
		public MissingComponentException(string message) : base(message) { }
		public MissingComponentException(string message, Exception innerException) : base(message, innerException) { }
	}
}
