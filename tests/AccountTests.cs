using UnityEngine;
using Xunit;

public class AccountTests : ClientTest
{
	[Fact]
	public void RegisterStoresTheTokenAndATakenEmailFails ()
	{
		var email = Register (connect);
		Assert.True (connect.PlayerHasToken);
		Assert.Equal (LogInFailReason.EmailExists, Reply ((ok, fail) => connect.Register (email, "other", "Bob", ok, fail)));
	}

	[Fact]
	public void LogOutDropsTheTokenAndLogInStoresItAgain ()
	{
		var email = Register (connect);
		connect.LogOut ();
		Assert.False (connect.PlayerHasToken);
		Assert.Equal (LogInFailReason.WrongToken, Reply (connect.UpdatePlayerInfo));
		Assert.Equal (LogInFailReason.WrongPass, Reply ((ok, fail) => connect.LogIn (email, "wrong", ok, fail)));
		Assert.False (connect.PlayerHasToken);
		Assert.Equal ("ok", Reply ((ok, fail) => connect.LogIn (email, "secret", ok, fail)));
		Assert.True (connect.PlayerHasToken);
	}

	[Fact]
	public void ConfirmFailsOnAWrongCodeAndTakesTheResentOne ()
	{
		var email = Register (connect);
		Assert.Equal (LogInFailReason.WrongPass, Reply ((ok, fail) => connect.ConfirmEmail ("wrong", ok, fail)));
		connect.ResendCode ();
		// ResendCode takes no callback, so the test waits for the server's second printed code;
		// the first came from Register, so the new one is at index 1.
		RunUntil (() => Codes (email).Count == 2);
		var code = Codes (email) [1].Groups [1].Value;
		Assert.Equal ("ok", Reply ((ok, fail) => connect.ConfirmEmail (code, ok, fail)));
	}

	[Fact]
	public void MyInfoAndFreeChips ()
	{
		Register (connect);
		Assert.Equal ("ok", Reply (connect.UpdatePlayerInfo));
		Assert.Equal ("Ann", connect.CurrentPlayerInfo.Name);
		var money = connect.CurrentPlayerInfo.Money;
		Assert.Equal ("ok", Answer (done => connect.RequestFreeChips (() => done ("ok"), done)));
		Assert.True (connect.CurrentPlayerInfo.Money > money);
	}

	[Fact]
	public void PurchaseNeedsATokenAndIsRefusedUntilPaid ()
	{
		var answered = false;
		connect.LogOut ();
		connect.ConfirmProductPurchase ("chips", "receipt", id => answered = true, error => answered = true);
		// Twenty frames let any coroutine the call started run, yet with no token neither callback
		// may fire.
		for (int i = 0; i < 20; i++)
			Engine.Frame ();
		Assert.False (answered);
		Register (connect);
		System.Action<System.Action<object>> buy = done => connect.ConfirmProductPurchase ("chips", "receipt", id => done ("ok " + id), done);
		Assert.Equal ("402 Payment Required", Answer (buy));
		GameServer.Paid = true;
		Assert.Equal ("ok chips", Answer (buy));
		// Paid is static on the shared server, so it is reset for later tests.
		GameServer.Paid = false;
	}

	[Fact]
	public void AnAnswerThatDoesNotDeserializeIsLoggedAndFails ()
	{
		Register (connect);
		// The trailing '?' turns whatever the client appends into a query string, so the request
		// reaches resendCode, whose plain "Code sent" answer is not JSON.
		PlayerPrefs.SetString ("ApiUrl", "http://127.0.0.1:8889/v0/resendCode/" + PlayerPrefs.GetString ("RestToken", "") + "?");
		Assert.IsType<string> (Answer (done => connect.RequestFreeChips (() => done (0), done)));
		Assert.Contains ("Received JSON: Code sent", Log);
	}
}
