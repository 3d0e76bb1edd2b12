using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Xunit;

/// <summary>
/// A GameTest with a fresh game server stand-in on a free port, which the config points at.
/// </summary>
public abstract class ServerTest : GameTest, IDisposable
{
	protected readonly GameServer server;
	// Nothing listens there.
	protected const string deadUrl = "http://127.0.0.1:1";

	protected ServerTest()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		server = new GameServer(port);
		server.Start();
		PointAt(server.url);
	}

	void IDisposable.Dispose()
	{
		server.Stop();
		Dispose();
	}

	protected static void PointAt(string url)
	{
		typeof(ConfigBaseUrls).GetField("mhapi_base", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ConfigUrls.configBaseUrls, url);
	}

	/// <summary>
	/// Runs frames (a millisecond apart, so requests can answer) until the condition holds.
	/// </summary>
	protected static void RunUntil(Func<bool> condition)
	{
		var watch = Stopwatch.StartNew();
		while (!condition())
		{
			Assert.True(watch.Elapsed.TotalSeconds < 20, "Timed out");
			UnityEngine.StandIn.Player.Frame();
			Thread.Sleep(1);
		}
	}

	/// <summary>
	/// A non-public field or property, or the result of a non-public method.
	/// </summary>
	protected static T Get<T>(object target, string member, params object[] args)
	{
		for (Type type = target.GetType(); type != null; type = type.BaseType)
		{
			const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
			FieldInfo field = type.GetField(member, flags);
			if (field != null) return (T)field.GetValue(target);
			MethodInfo method = type.GetMethod(member, flags);
			if (method != null) return (T)method.Invoke(target, args);
		}
		throw new MissingMemberException(member);
	}

	/// <summary>
	/// Posts the form to the server through the game's WebRequest and waits for the answer.
	/// </summary>
	protected static WebRequest.Result Post(string path, Dictionary<string, string> form)
	{
		WebRequest.Result answer = null;
		new WebRequest().Execute(ConfigUrls.Mhapi_base + path, form, new WebRequest.WebRequestCallback(r => answer = r, r => answer = r), true);
		RunUntil(() => answer != null);
		return answer;
	}
}
