/*
 * Exception used to signal that a validation run was cancelled. It carries no data beyond what
 * Exception already holds.
 */
using System;
using System.Runtime.Serialization;

namespace Mellano.VSAX3.BF.Xml.Schema.Schematron.Extensions
{
	[Serializable]
	public class ValidationCancelledException : Exception
	{
		public ValidationCancelledException()
		{
		}

		public ValidationCancelledException(string message) : base(message)
		{
		}

		public ValidationCancelledException(string message, Exception inner) : base(message, inner)
		{
		}

		/// <summary>
		/// Deserialization constructor, needed so this [Serializable] exception can be restored
		/// after serialization.
		/// </summary>
		protected ValidationCancelledException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
