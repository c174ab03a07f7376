/*
 * Drives the menu host with scripted commands, one per line, and checks the printed screens: quit
 * with confirmation, logout and the sign-in form, the links and panels that open addresses, and
 * the debug console. Output split on the screen marker puts what the n-th show printed at index n,
 * and whatever came before the first show at index 0.
 */
using Xunit;

namespace Tests
{
    /// <summary>Quit, log out and sign in, links and panels, and the debug console through the host.</summary>
    public class SessionTests
    {
        [Fact]
        public void QuitAsksThenClosesTheSession()
        {
            // The first prompt is declined with QuitNo, then QuitYes closes the session. The
            // output must end with the closing log line and the quit marker, so the final show
            // prints nothing.
            var output = MenuTests.Host("click CloseButton\nshow\nclick QuitNo\nclick CloseButton\nclick QuitYes\nshow\n");
            Assert.Contains("text QuitMessage: Вы действительно хотите выйти?\nbutton QuitYes \"Да\" usable", output);
            Assert.EndsWith("> click QuitYes\n[log] VirtualSurgeon closed.\n== quit\n", output);
        }

        [Fact]
        public void LogOutThenSignIn()
        {
            // Screens: 1 is the logout prompt and 2 the sign-in form after confirming. 3 follows a
            // sign-in with the password empty, 4 follows typing the password and pressing Tab, and
            // 5 follows Return.
            var shows = MenuTests.Host("click LogoutButton\nshow\nclick Да\nshow\nclick SignUp\nclick ForgetPass\ntype Login ivanov\nclick SignIn\nshow\n" +
                "type Password secret\nkey Tab\nshow\nkey Return\nshow\n").Split("== screen");
            Assert.Contains("text QuitMessage: Вы действительно хотите выйти из аккаунта?", shows[1]);
            Assert.Contains("text AutorizationTitle: ВХОД\ninput Login \"\" usable\ninput Password \"\" usable\nbutton SignIn \"Войти\" usable", shows[2]);
            Assert.DoesNotContain("QuitMessage", shows[2]);
            Assert.DoesNotContain("ОПЕРАЦИИ", shows[2]);
            // Refused: the error shows and the fields are usable again.
            Assert.Contains("text ErrorText: Неверный логин или пароль", shows[3]);
            Assert.Contains("input Login \"ivanov\" usable\ninput Password \"\" usable\nbutton SignIn \"Войти\" usable", shows[3]);
            // SignUp and ForgetPass each open an address, and both addresses appear on screen 3 in
            // click order.
            Assert.Contains("url https://www.vendor.example/app-portal/?form=modal-reg\nurl https://www.vendor.example/app-portal/?form=modal-remember-pass", shows[3]);
            // Tab moves from the password to the login; Enter there signs in, the password being filled.
            Assert.Contains("input Login \"ivanov\" usable focused", shows[4]);
            Assert.Contains("text Title: ОПЕРАЦИИ\ntext Username: ivanov", shows[5]);
            Assert.Contains("button SurgeryItem(Clone) \"appendectomy\" usable selected", shows[5]);
        }

        [Fact]
        public void LinksAndPanels()
        {
            // broken.pak is a copy of the shipped instruments package under another name, placed
            // in the data folder given to the host.
            var data = MenuTests.DataFolder(("instruments.pak", MenuTests.Shipped("instruments.pak")), ("broken.pak", MenuTests.Shipped("instruments.pak")));
            // Screens: 1 is the open drop-down and 2 follows choosing its second item. 3 follows
            // reopening it and clicking Blocker, 4 is the about panel, and 5 follows the link and
            // a second AboutButton click. 6 follows StartButton and 7 follows BuyFullButton.
            var shows = MenuTests.Host("click DropDownButton\nshow\nclick Другие продукты\nshow\nclick DropDownButton\nclick Blocker\nshow\n" +
                "click AboutButton\nshow\nclick AboutLink\nclick AboutButton\nshow\nclick StartButton\nshow\nclick BuyFullButton\nshow\n", data).Split("== screen");
            Assert.Contains("button 0 \"Поддержка\" usable\nbutton 1 \"Другие продукты\" usable\nbutton 2 \"Университет\" usable\nbutton 3 \"Купить полную версию\" usable", shows[1]);
            Assert.Contains("url http://www.vendor.example/app-portal/projects", shows[2]);
            // Both choosing an item and clicking the blocker must close the drop-down.
            Assert.DoesNotContain("Поддержка", shows[2]);
            Assert.DoesNotContain("Поддержка", shows[3]);
            Assert.Contains("button AboutLink \"vendor.example\" usable", shows[4]);
            Assert.Contains("url http://vendor.example/", shows[5]);
            Assert.DoesNotContain("AboutLink", shows[5]);
            Assert.Contains("button BuyFullButton \"Купить полную версию\" usable", shows[6]);
            Assert.Contains("url https://vendor.example/app-portal/2d_virtual?utm_source=buy_button", shows[7]);
        }

        [Fact]
        public void DebugConsoleShowsTheLogNewestFirst()
        {
            // Screen 1 lists the log joined by " | ", newest first. The first click on X hides the
            // text, and the second brings it back.
            var shows = MenuTests.Host("show\nclick X\nshow\nclick X\nshow\n").Split("== screen");
            Assert.Contains("gui button \"X\"\ngui text: VirtualSurgeon initialized. | Список операций сформирован. | Инструменты заданы. | VirtualSurgeon launched.", shows[1]);
            Assert.DoesNotContain("gui text", shows[2]);
            Assert.Contains("gui text: VirtualSurgeon initialized.", shows[3]);
        }
    }
}
