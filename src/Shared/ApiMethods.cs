namespace TgAdNetwork.Shared;

/// <summary>
/// Imported by BalanceView with <c>using static</c>; the pages write their API paths in place, so
/// it holds no members.
/// </summary>
public static class ApiMethods
{
}
