using AndroidDevice;

namespace DrugInteractionApp.Tests
{
    /// <summary>The app started on the device stand-in, from its launcher activity.</summary>
    public class AppStartTests
    {
        [Fact]
        public void AFreshInstallStartsOnTheLoginScreen()
        {
            using var app = new AppDriver();

            Assert.StartsWith("== LogInActivity", app.Screen);
            Assert.Contains("EditText phoneNumber", app.Screen);
            Assert.Contains("CheckBox termsCheck \"\" [ ]", app.Screen);
            Assert.Contains("Button loginBtn \"Log In\"", app.Screen);
            Assert.Empty(Device.Crashes);
        }
    }
}
