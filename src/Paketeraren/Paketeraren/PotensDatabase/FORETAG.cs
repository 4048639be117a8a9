/*
 * Holds a company's name and organisation number.
 */
namespace PotensDatabase
{
	public class FORETAG
	{
		public string NAMN { get; set; }
		public string ORGNR { get; set; }
	}
}
