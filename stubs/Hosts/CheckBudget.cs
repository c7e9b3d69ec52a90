// Stand-in for the accounting system's budget checks (DB.LSBAct.DAT.CheckBudget). The list page only imports
// the namespace; the checks (FrieActCheckOverVisaBudget, FrieActCheckOverPayBudget) come with the edit page.
namespace DB.LSBAct.DAT
{
    public static class CheckBudget
    {
    }
}
