/*
 * Checks DebugMenuTree on its own. Paths split on "/" with empty segments dropped, so
 * "/Shop//Reset/" lands as "Reset" next to "Give coins" under "Shop". GoBack at the root stays
 * there, a submenu goes once its last entry is removed, and Clear leaves no node list at all.
 */
using Jalbelio.DebugMenu;
using Xunit;

public class DebugMenuTreeTests
{
	[Fact]
	public void AddSelectGoBackAndRemove()
	{
		var tree = new DebugMenuTree();
		int calls = 0;
		tree.Add("Shop/Give coins", () => calls++);
		tree.Add("/Shop//Reset/", () => calls += 10);
		tree.Add("Alpha", () => { });

		Assert.Equal(new[] { "Alpha", "Shop" }, tree.GetActionNodes().ConvertAll(n => n.name));
		tree.Select("Shop");
		Assert.False(tree.IsAtRoot());
		tree.GetActionList()["Give coins"]();
		tree.GetActionList()["Reset"]();
		Assert.Equal(11, calls);

		tree.GoBack();
		Assert.True(tree.IsAtRoot());
		tree.GoBack();
		Assert.True(tree.IsAtRoot());

		tree.Remove("Shop/Give coins");
		Assert.Contains(tree.GetActionNodes(), n => n.name == "Shop");
		tree.Remove("Shop/Reset");
		Assert.DoesNotContain(tree.GetActionNodes(), n => n.name == "Shop");

		tree.Clear();
		Assert.Null(tree.GetActionNodes());
	}

	[Fact]
	public void NodeWithAParameter()
	{
		var tree = new DebugMenuTree();
		string given = null;
		tree.Add("Coins/Set", value => given = value, "100");
		tree.Select("Coins");
		var node = tree.GetActionNodes()[0];

		Assert.True(node.HasParameter());
		Assert.True(node.HasAction());
		// A parameter node keeps action null yet reports HasAction, and InvokeAtion hands the
		// given text to its function.
		Assert.Null(node.action);
		Assert.Equal("100", node.GetDefaultParameter());
		node.InvokeAtion("250");
		Assert.Equal("250", given);
	}
}
