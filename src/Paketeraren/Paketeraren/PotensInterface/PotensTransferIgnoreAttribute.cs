/*
 * Marker attribute that can be put on properties only; it has no members.
 */
using System;

namespace PotensInterface
{
	[AttributeUsage(AttributeTargets.Property)]
	public class PotensTransferIgnoreAttribute : Attribute
	{
	}
}
