/*
 * Tests ServerLocator's version string and its habit of reporting failures as a single entry
 * starting with "ERROR: ". GetCatalogs is checked against a Python script process, using a SQL
 * login, a wrong password and an empty password.
 */
using System;
using System.Diagnostics;
using System.IO;
using SQLServerLocator;
using Xunit;

public class ServerLocatorTests
{
    [Fact]
    public void GetVersionReturnsVersion()
    {
        Assert.Equal("1.0.0", new ServerLocator().GetVersion());
    }

    [Fact]
    public void GetServersReportsFailureAsOneEntry()
    {
        Assert.StartsWith("ERROR: ", Assert.Single(new ServerLocator().GetServers()));
    }
}

public class GetCatalogsTests : IDisposable
{
    readonly Process standIn;
    readonly string server;

    public GetCatalogsTests()
    {
        string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/sqlserver.py");
        standIn = Process.Start(new ProcessStartInfo("python3", script + " 0 sa secret master Sales") { UseShellExecute = false, RedirectStandardOutput = true });
        // The script's first output line is read as a port, and the host,port form is how a SQL
        // Server connection names one.
        server = "127.0.0.1," + standIn.StandardOutput.ReadLine();
    }

    public void Dispose()
    {
        // xUnit builds a new instance for each test, so each test starts and kills its own
        // process.
        standIn.Kill();
    }

    [Fact]
    public void ListsDatabasesWithSqlServerLogin()
    {
        Assert.Equal(new[] { "master", "Sales" }, new ServerLocator().GetCatalogs(server, "sa", "secret"));
    }

    [Fact]
    public void ReportsWrongPasswordAsOneEntry()
    {
        Assert.StartsWith("ERROR: Login failed for user 'sa'.", Assert.Single(new ServerLocator().GetCatalogs(server, "sa", "wrong")));
    }

    [Fact]
    public void UsesIntegratedSecurityWithoutPassword()
    {
        Assert.StartsWith("ERROR: Cannot authenticate using Kerberos", Assert.Single(new ServerLocator().GetCatalogs(server, "sa", "")));
    }
}
