namespace TgAdNetwork.Shared.Wallet;

/// <summary>
/// Imported by BalanceView with <c>using static</c>; the wallet calls are made by the pages
/// themselves, so it holds no members.
/// </summary>
public static class WalletService
{
}
