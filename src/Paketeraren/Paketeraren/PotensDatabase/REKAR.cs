/*
 * Holds a financial year's start and end dates.
 */
using System;

namespace PotensDatabase
{
	public class REKAR
	{
		public DateTime START { get; set; }
		public DateTime SLUT { get; set; }
	}
}
