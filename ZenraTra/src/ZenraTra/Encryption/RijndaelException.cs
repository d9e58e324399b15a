/*
 * Defines an exception that carries a message and can wrap the exception that caused it.
 */
using System;
using System.Security;
using System.Security.Cryptography;

namespace ZenraTra.Encryption
{
	public class RijndaelException : Exception
	{
		public RijndaelException(string smsg) : base(smsg)
		{
		}
		/// <summary>
		/// Keeps the causing exception as InnerException so its details are not lost.
		/// </summary>
		public RijndaelException(string smsg, Exception exInner) : base(smsg, exInner)
		{
		}
	}
}
