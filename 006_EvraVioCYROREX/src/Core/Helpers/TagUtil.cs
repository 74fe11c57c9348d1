/*
 * Translates between Revit tag categories and the categories of the elements they tag, and
 * collects the family types loaded under a given category. GetCategoryFromTagCategory checks a
 * fixed table of category pairs first. If the tag category is not in the table, it matches name
 * variants against the document's categories. GetTagCategoryFromCategory works in the other
 * direction by name matching alone, searching only categories flagged as tag categories. Both name
 * searches return (BuiltInCategory)(-1) when nothing matches. The class keeps no state apart from
 * the read-only table, so its methods can be called in any order.
 */
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Elements;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Core.Helpers
{
	public static class TagUtil
	{
		/// <summary>
		/// Each key is a tag category and each value is the category that tag annotates. Only
		/// GetCategoryFromTagCategory reads this table, and a hit there skips name matching
		/// entirely. GetTagCategoryFromCategory never consults it, so a pair listed here is not
		/// guaranteed to resolve in reverse. Keys must stay unique or the collection initializer
		/// throws when the class is first used. Values may repeat.
		/// </summary>
		private static readonly Dictionary<BuiltInCategory, BuiltInCategory> _tagCategoryMap = new Dictionary<BuiltInCategory, BuiltInCategory>
		{
			{ (BuiltInCategory)(-2009663L), (BuiltInCategory)(-2009662L) },
			{ (BuiltInCategory)(-2006276L), (BuiltInCategory)(-2006274L) },
			{ (BuiltInCategory)(-2006266L), (BuiltInCategory)(-2006265L) },
			{ (BuiltInCategory)(-2006264L), (BuiltInCategory)(-2006263L) },
			{ (BuiltInCategory)(-2006273L), (BuiltInCategory)(-2006271L) },
			{ (BuiltInCategory)(-2001057L), (BuiltInCategory)(-2001055L) },
			{ (BuiltInCategory)(-2006243L), (BuiltInCategory)(-2006241L) },
			{ (BuiltInCategory)(-2006208L), (BuiltInCategory)(-2006202L) },
			{ (BuiltInCategory)(-2006209L), (BuiltInCategory)(-2006203L) },
			{ (BuiltInCategory)(-2006210L), (BuiltInCategory)(-2006204L) },
			{ (BuiltInCategory)(-2006211L), (BuiltInCategory)(-2006205L) },
			{ (BuiltInCategory)(-2006220L), (BuiltInCategory)(-2006219L) },
			{ (BuiltInCategory)(-2006222L), (BuiltInCategory)(-2006221L) },
			{ (BuiltInCategory)(-2006226L), (BuiltInCategory)(-2006225L) },
			{ (BuiltInCategory)(-2006230L), (BuiltInCategory)(-2006229L) },
			{ (BuiltInCategory)(-2001015L), (BuiltInCategory)(-2001012L) },
			{ (BuiltInCategory)(-2005032L), (BuiltInCategory)(-2000171L) },
			{ (BuiltInCategory)(-2001061L), (BuiltInCategory)(-2001058L) },
			{ (BuiltInCategory)(-2001038L), (BuiltInCategory)(-2001036L) },
			{ (BuiltInCategory)(-2001051L), (BuiltInCategory)(-2001049L) },
			{ (BuiltInCategory)(-2001048L), (BuiltInCategory)(-2001046L) },
			{ (BuiltInCategory)(-2001045L), (BuiltInCategory)(-2001043L) },
			{ (BuiltInCategory)(-2001042L), (BuiltInCategory)(-2001039L) },
			{ (BuiltInCategory)(-2001054L), (BuiltInCategory)(-2001052L) },
			{ (BuiltInCategory)(-2001221L), (BuiltInCategory)(-2001220L) },
			{ (BuiltInCategory)(-2009649L), (BuiltInCategory)(-2009630L) },
			{ (BuiltInCategory)(-2009650L), (BuiltInCategory)(-2009633L) },
			{ (BuiltInCategory)(-2009651L), (BuiltInCategory)(-2009636L) },
			{ (BuiltInCategory)(-2009652L), (BuiltInCategory)(-2009639L) },
			{ (BuiltInCategory)(-2009653L), (BuiltInCategory)(-2009640L) },
			{ (BuiltInCategory)(-2009654L), (BuiltInCategory)(-2009641L) },
			{ (BuiltInCategory)(-2009655L), (BuiltInCategory)(-2009642L) },
			{ (BuiltInCategory)(-2009656L), (BuiltInCategory)(-2009643L) },
			{ (BuiltInCategory)(-2000956L), (BuiltInCategory)(-2009645L) },
			{ (BuiltInCategory)(-2000955L), (BuiltInCategory)(-2009657L) },
			{ (BuiltInCategory)(-2009040L), (BuiltInCategory)(-2009030L) },
			{ (BuiltInCategory)(-2009055L), (BuiltInCategory)(-2009038L) },
			{ (BuiltInCategory)(-2009056L), (BuiltInCategory)(-2009041L) },
			{ (BuiltInCategory)(-2009057L), (BuiltInCategory)(-2009039L) },
			{ (BuiltInCategory)(-2009058L), (BuiltInCategory)(-2009044L) },
			{ (BuiltInCategory)(-2009059L), (BuiltInCategory)(-2009046L) },
			{ (BuiltInCategory)(-2009063L), (BuiltInCategory)(-2009045L) },
			{ (BuiltInCategory)(-2009064L), (BuiltInCategory)(-2009037L) },
			{ (BuiltInCategory)(-2009061L), (BuiltInCategory)(-2009060L) },
			{ (BuiltInCategory)(-2009020L), (BuiltInCategory)(-2009000L) },
			{ (BuiltInCategory)(-2009021L), (BuiltInCategory)(-2009003L) },
			{ (BuiltInCategory)(-2009011L), (BuiltInCategory)(-2009009L) },
			{ (BuiltInCategory)(-2009022L), (BuiltInCategory)(-2009016L) },
			{ (BuiltInCategory)(-2009023L), (BuiltInCategory)(-2009017L) },
			{ (BuiltInCategory)(-2001355L), (BuiltInCategory)(-2001354L) },
			{ (BuiltInCategory)(-2005019L), (BuiltInCategory)(-2001300L) },
			{ (BuiltInCategory)(-2005018L), (BuiltInCategory)(-2001330L) },
			{ (BuiltInCategory)(-2005015L), (BuiltInCategory)(-2001320L) },
			{ (BuiltInCategory)(-2005030L), (BuiltInCategory)(-2009600L) },
			{ (BuiltInCategory)(-2008194L), (BuiltInCategory)(-2008193L) },
			{ (BuiltInCategory)(-2008209L), (BuiltInCategory)(-2008208L) },
			{ (BuiltInCategory)(-2008213L), (BuiltInCategory)(-2008212L) },
			{ (BuiltInCategory)(-2008204L), (BuiltInCategory)(-2008203L) },
			{ (BuiltInCategory)(-2008003L), (BuiltInCategory)(-2008000L) },
			{ (BuiltInCategory)(-2008004L), (BuiltInCategory)(-2008020L) },
			{ (BuiltInCategory)(-2008061L), (BuiltInCategory)(-2008010L) },
			{ (BuiltInCategory)(-2008017L), (BuiltInCategory)(-2008016L) },
			{ (BuiltInCategory)(-2008014L), (BuiltInCategory)(-2008013L) },
			{ (BuiltInCategory)(-2008153L), (BuiltInCategory)(-2008123L) },
			{ (BuiltInCategory)(-2008154L), (BuiltInCategory)(-2008124L) },
			{ (BuiltInCategory)(-2008047L), (BuiltInCategory)(-2008044L) },
			{ (BuiltInCategory)(-2008048L), (BuiltInCategory)(-2008050L) },
			{ (BuiltInCategory)(-2008060L), (BuiltInCategory)(-2008049L) },
			{ (BuiltInCategory)(-2008056L), (BuiltInCategory)(-2008055L) },
			{ (BuiltInCategory)(-2008155L), (BuiltInCategory)(-2008122L) },
			{ (BuiltInCategory)(-2008100L), (BuiltInCategory)(-2008099L) },
			{ (BuiltInCategory)(-2008131L), (BuiltInCategory)(-2008130L) },
			{ (BuiltInCategory)(-2008127L), (BuiltInCategory)(-2008126L) },
			{ (BuiltInCategory)(-2008133L), (BuiltInCategory)(-2008132L) },
			{ (BuiltInCategory)(-2008129L), (BuiltInCategory)(-2008128L) },
			{ (BuiltInCategory)(-2008057L), (BuiltInCategory)(-2008039L) },
			{ (BuiltInCategory)(-2008038L), (BuiltInCategory)(-2008037L) },
			{ (BuiltInCategory)(-2008088L), (BuiltInCategory)(-2008087L) },
			{ (BuiltInCategory)(-2008086L), (BuiltInCategory)(-2008085L) },
			{ (BuiltInCategory)(-2008084L), (BuiltInCategory)(-2008083L) },
			{ (BuiltInCategory)(-2008082L), (BuiltInCategory)(-2008081L) },
			{ (BuiltInCategory)(-2008080L), (BuiltInCategory)(-2008079L) },
			{ (BuiltInCategory)(-2008078L), (BuiltInCategory)(-2008077L) },
			{ (BuiltInCategory)(-2008076L), (BuiltInCategory)(-2008075L) },
			{ (BuiltInCategory)(-2005003L), (BuiltInCategory)(-2001040L) },
			{ (BuiltInCategory)(-2005004L), (BuiltInCategory)(-2001060L) },
			{ (BuiltInCategory)(-2008115L), (BuiltInCategory)(-2008107L) },
			{ (BuiltInCategory)(-2000485L), (BuiltInCategory)(-2003600L) },
			{ (BuiltInCategory)(-2001007L), (BuiltInCategory)(-2001001L) },
			{ (BuiltInCategory)(-2000986L), (BuiltInCategory)(-2000985L) },
			{ (BuiltInCategory)(-2005009L), (BuiltInCategory)(-2001140L) },
			{ (BuiltInCategory)(-2006170L), (BuiltInCategory)(-2006130L) },
			{ (BuiltInCategory)(-2006171L), (BuiltInCategory)(-2006131L) },
			{ (BuiltInCategory)(-2006172L), (BuiltInCategory)(-2006132L) },
			{ (BuiltInCategory)(-2006173L), (BuiltInCategory)(-2006133L) },
			{ (BuiltInCategory)(-2006175L), (BuiltInCategory)(-2006135L) },
			{ (BuiltInCategory)(-2006176L), (BuiltInCategory)(-2006136L) },
			{ (BuiltInCategory)(-2006178L), (BuiltInCategory)(-2006138L) },
			{ (BuiltInCategory)(-2005011L), (BuiltInCategory)(-2000011L) },
			{ (BuiltInCategory)(-2000460L), (BuiltInCategory)(-2000023L) },
			{ (BuiltInCategory)(-2000450L), (BuiltInCategory)(-2000014L) },
			{ (BuiltInCategory)(-2005026L), (BuiltInCategory)(-2000032L) },
			{ (BuiltInCategory)(-2000266L), (BuiltInCategory)(-2000035L) },
			{ (BuiltInCategory)(-2005002L), (BuiltInCategory)(-2000038L) },
			{ (BuiltInCategory)(-2000480L), (BuiltInCategory)(-2000160L) },
			{ (BuiltInCategory)(-2005020L), (BuiltInCategory)(-2003200L) },
			{ (BuiltInCategory)(-2005023L), (BuiltInCategory)(-2000120L) },
			{ (BuiltInCategory)(-2000940L), (BuiltInCategory)(-2000919L) },
			{ (BuiltInCategory)(-2000941L), (BuiltInCategory)(-2000920L) },
			{ (BuiltInCategory)(-2000942L), (BuiltInCategory)(-2000952L) },
			{ (BuiltInCategory)(-2000943L), (BuiltInCategory)(-2000921L) },
			{ (BuiltInCategory)(-2000133L), (BuiltInCategory)(-2000126L) },
			{ (BuiltInCategory)(-2000917L), (BuiltInCategory)(-2000905L) },
			{ (BuiltInCategory)(-2005012L), (BuiltInCategory)(-2000170L) },
			{ (BuiltInCategory)(-2005025L), (BuiltInCategory)(-2000340L) },
			{ (BuiltInCategory)(-2005006L), (BuiltInCategory)(-2000080L) },
			{ (BuiltInCategory)(-2005007L), (BuiltInCategory)(-2001100L) },
			{ (BuiltInCategory)(-2005001L), (BuiltInCategory)(-2001000L) },
			{ (BuiltInCategory)(-2005014L), (BuiltInCategory)(-2001350L) },
			{ (BuiltInCategory)(-2005008L), (BuiltInCategory)(-2001120L) },
			{ (BuiltInCategory)(-2005010L), (BuiltInCategory)(-2001160L) },
			{ (BuiltInCategory)(-2005016L), (BuiltInCategory)(-2001260L) },
			{ (BuiltInCategory)(-2001267L), (BuiltInCategory)(-2001265L) },
			{ (BuiltInCategory)(-2001269L), (BuiltInCategory)(-2001268L) },
			{ (BuiltInCategory)(-2005017L), (BuiltInCategory)(-2001180L) },
			{ (BuiltInCategory)(-2005021L), (BuiltInCategory)(-2001360L) },
			{ (BuiltInCategory)(-2005013L), (BuiltInCategory)(-2000151L) },
			{ (BuiltInCategory)(-2005028L), (BuiltInCategory)(-2002000L) },
			{ (BuiltInCategory)(-2005027L), (BuiltInCategory)(-2000700L) },
			{ (BuiltInCategory)(-2003405L), (BuiltInCategory)(-2003400L) },
			{ (BuiltInCategory)(-2005024L), (BuiltInCategory)(-2000310L) },
			{ (BuiltInCategory)(-2006080L), (BuiltInCategory)(-2006060L) },
			{ (BuiltInCategory)(-2000270L), (BuiltInCategory)(-2000269L) },
			{ (BuiltInCategory)(-2000268L), (BuiltInCategory)(-2000267L) },
			{ (BuiltInCategory)(-2000834L), (BuiltInCategory)(-2000833L) },
			{ (BuiltInCategory)(-2005250L), (BuiltInCategory)(-2005201L) },
			{ (BuiltInCategory)(-2005251L), (BuiltInCategory)(-2005202L) },
			{ (BuiltInCategory)(-2005252L), (BuiltInCategory)(-2005203L) },
			{ (BuiltInCategory)(-2005253L), (BuiltInCategory)(-2005205L) },
			{ (BuiltInCategory)(-2005254L), (BuiltInCategory)(-2005206L) },
			{ (BuiltInCategory)(-2005255L), (BuiltInCategory)(-2005207L) }
		};

		/// <summary>
		/// Returns every FamilySymbol in the document whose category is bic, as a new list that is
		/// empty when none exist. Nothing checks that bic is a tag category, so passing any other
		/// category returns that category's family types instead.
		/// </summary>
		public static IList<FamilySymbol> GetAllTagTypesByBuiltInCategory(Document doc, BuiltInCategory bic)
		{
			return new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).OfCategory(bic).Cast<FamilySymbol>().ToList();
		}

		public static BuiltInCategory GetCategoryFromTagCategory(Document document, BuiltInCategory tagCategory)
		{
			// A table hit is returned at once, even if the document does not contain that
			// category.
			if (_tagCategoryMap.TryGetValue(tagCategory, out BuiltInCategory category))
			{
				return category;
			}

			// Derives host category names from the enum name of the tag category, replacing every
			// occurrence of "Tags". For example, "OST_PanelTags" yields "OST_Panels", "OST_Panel"
			// and "OST_PanelSystem". An enum value with no defined name prints as digits, contains
			// no "Tags", and so produces three copies of that digit string.
			string[] possibleNames = new string[]
			{
				tagCategory.ToString().Replace("Tags", "s"),
				tagCategory.ToString().Replace("Tags", ""),
				tagCategory.ToString().Replace("Tags", "System")
			};

			// Converts each document category's id, through FamilyElementUtil.GetElementIdInteger,
			// back into a BuiltInCategory. The first one whose enum name is among the candidates
			// wins, following the category collection's enumeration order. Categories that are not
			// built in give ids with no enum name, so they can only match a digit-string
			// candidate.
			var result = document.Settings.Categories.Cast<Category>().ToList()
			.Select(x => (BuiltInCategory)(long)FamilyElementUtil.GetElementIdInteger(x.Id)).FirstOrDefault(x => possibleNames.Contains(x.ToString()));

			// FirstOrDefault yields 0 when no category matched, and that case is reported as -1. A
			// real match on a category whose value is 0 would be reported the same way.
			return result != 0 ? result : (BuiltInCategory)(-1);
		}

		public static BuiltInCategory GetTagCategoryFromCategory(Document document, BuiltInCategory category)
		{
			// Builds tag names from the category's enum name, tracing "OST_Panels" through each
			// rule. Replacing every lowercase "s" gives "OST_PanelTags", which matches only when
			// that trailing plural is the sole "s". Inserting before the last character gives
			// "OST_PanelTagss". Appending gives "OST_PanelsTags". The last two rules change only
			// names containing "System" or "Curves", and otherwise leave the original name, which
			// is then matched only if it is itself a tag category.
			string[] possibleNames = new string[]
			{
				category.ToString().Replace("s", "Tags"),
				category.ToString().Insert(category.ToString().Length - 1, "Tags"),
				category.ToString().Insert(category.ToString().Length, "Tags"),
				category.ToString().Replace("System", "Tags"),
				category.ToString().Replace("Curves", "Tags")
			};

			// Filtering on IsTagCategory keeps a candidate from matching a non-tag category whose
			// name happens to equal a generated string. The first matching tag category in
			// enumeration order is returned.
			var result = document.Settings.Categories.Cast<Category>().ToList()
				.Where(t => t.IsTagCategory).Select(x => (BuiltInCategory)(long)FamilyElementUtil.GetElementIdInteger(x.Id)).FirstOrDefault(x => possibleNames.Contains(x.ToString()));

			// As in the reverse lookup, no match gives default 0, which is turned into the -1
			// sentinel that callers must test before using the result.
			return result != 0 ? result : (BuiltInCategory)(-1);
		}
	}
}
