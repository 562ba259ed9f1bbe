/*
 * Drives the proxy-settings dialog through reflection instead of clicks. Each run builds the form
 * from the shared Original settings and shows it. It then sets private radio buttons and inputs
 * and invokes the private save or cancel handler directly. Save wraps that sequence and returns
 * the form's resulting Proxy, so tests can check what each chosen type yields. Tests also check
 * that the shared Original is never changed.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using ItpCore.Bo.Core;
using ItpCore.Constants;
using ItpWindows.Forms;
using Xunit;

public class ProxyFormTests
{
    /// <summary>
    /// Shared by every test and every Save call; the closing assertions check it still holds port
    /// 3128, so the form must never write back into it.
    /// </summary>
    private static readonly ProxySettings Original = new ProxySettings
    {
        ProxyType = ProxyType.HttpsProxy, Host = new ProxyHost { Address = "proxy.corp", Port = 3128 }, UseAuthentication = true, Username = "joe", Password = "pw"
    };

    /// <summary>
    /// Reads a private instance field of the form by name; if a control is renamed, GetField
    /// returns null and the call throws.
    /// </summary>
    private static T Field<T>(Form p, string name)
    {
        return (T)typeof(FormProxySettings).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p);
    }

    /// <summary>
    /// Calls a private (object, EventArgs) handler with a null sender, so no button click or
    /// message loop is needed.
    /// </summary>
    private static void Handler(Form p, string name)
    {
        typeof(FormProxySettings).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(p, new object[] { null, EventArgs.Empty });
    }

    /// <summary>
    /// Checks the form loaded from Original, then selects the named radio before running edit, so
    /// edit sees the state that selection produced.
    /// </summary>
    private static ProxySettings Save(string radio, Action<FormProxySettings> edit)
    {
        using (var form = new FormProxySettings(Original))
        {
            form.Show();
            Assert.Equal("proxy.corp", Field<TextBox>(form, "tbProxyAddress").Text);
            Assert.Equal("Proxy settings", form.Text);
            Field<RadioButton>(form, radio).Checked = true;
            edit(form);
            Handler(form, "OnSaveClick");
            Assert.Equal(DialogResult.OK, form.DialogResult);
            return form.Proxy;
        }
    }

    [Fact]
    public void SaveGivesTheSettingsOfTheChosenType()
    {
        // Selecting rbProxyHttp from the HTTPS original empties and disables the address and user
        // fields; the saved result is HttpProxy on port 8080 without authentication.
        var none = Save("rbProxyHttp", form =>
        {
            Assert.Equal("", Field<TextBox>(form, "tbProxyAddress").Text);
            Assert.False(Field<TextBox>(form, "tbProxyAddress").Enabled);
            Assert.False(Field<TextBox>(form, "tbUsername").Enabled);
        });
        Assert.Equal(ProxyType.HttpProxy, none.ProxyType);
        Assert.Equal(8080, none.Host.Port);
        Assert.False(none.UseAuthentication);

        var pac = Save("rbProxyPac", form => { });
        Assert.Equal(ProxyType.PacProxyHost, pac.ProxyType);
        Assert.Equal("", pac.Host.Address);
        Assert.Equal(8080, pac.Host.Port);

        // Selecting rbProxyHttps after rbProxyHttp brings back the original address and user
        // instead of leaving them cleared, and the top of the port range, 65535, is accepted.
        var custom = Save("rbProxyHttp", form =>
        {
            Field<RadioButton>(form, "rbProxyHttps").Checked = true;
            Assert.True(Field<TextBox>(form, "tbUsername").Enabled);
            Field<NumericUpDown>(form, "nudProxyPort").Value = 65535;
        });
        Assert.Equal(ProxyType.HttpsProxy, custom.ProxyType);
        Assert.Equal("proxy.corp", custom.Host.Address);
        Assert.Equal(65535, custom.Host.Port);
        Assert.Equal("joe", custom.Username);
        Assert.Equal(3128, Original.Host.Port);
    }

    [Fact]
    public void CancelKeepsTheOriginal()
    {
        using (var form = new FormProxySettings(Original))
        {
            form.Show();
            // Setting the port to 1 and cancelling leaves both the form's Proxy and the shared
            // Original at 3128.
            Field<NumericUpDown>(form, "nudProxyPort").Value = 1;
            Handler(form, "OnCancelClick");
            Assert.Equal(DialogResult.Cancel, form.DialogResult);
            Assert.Equal(3128, form.Proxy.Host.Port);
        }
        Assert.Equal(3128, Original.Host.Port);
        Assert.Equal("joe", Original.Username);
    }
}
