/*
 * Bit flags for permitted input characters; Letters and Any are sums of the single bits.
 */
using System;

namespace DorbeVex.Client.Library.UI.ValidatorControls
{
	[Flags]
	public enum AllowedSymbols
	{
		EnLetters = 1,
		NoEnLetters = 2,
		Letters = EnLetters + NoEnLetters,
		Digits = 4,
		Custom = 8,
		Other = 16,
		Any = Letters + Digits + Custom + Other
	}
}
