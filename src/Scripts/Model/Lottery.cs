/*
 * Holds the result of a lottery draw, the drawn character and whether it was still locked when
 * drawn.
 */
using FENBENOR.IAP;

namespace DiscoDave
{
	public struct LotteryExtraction
	{
		public CharacterDef Character {get;set;}
		public bool IsNew {get;set;}
	}
}
