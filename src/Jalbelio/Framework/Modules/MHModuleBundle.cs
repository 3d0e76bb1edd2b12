using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The modules of this build, read from the bundle asset that ConfigMain's configBundle names.
/// </summary>
public class MHModuleBundle : ScriptableObject
{
	[Serializable]
	public class ModuleEntry
	{
		public string type;
		public List<StringPair> properties = new List<StringPair>();
	}

	public List<ModuleEntry> modules = new List<ModuleEntry>();

	private static List<MHModule> loadedModules;

	public static List<MHModule> Modules
	{
		get
		{
			if (loadedModules == null)
			{
				string path = "ModuleBundles/" + ConfigManager.ConfigMain.configBundle;
				MHModuleBundle bundle = Resources.Load(path) as MHModuleBundle;
				if (bundle == null) throw new UnityException("Module bundle " + path + " missing from build");
				loadedModules = bundle.modules.Select(CreateModule).ToList();
			}
			return loadedModules;
		}
	}

	/// <summary>
	/// The bundle asset of this build.
	/// </summary>
	public static MHModuleBundle GetBuildBundle()
	{
		return Resources.Load("ModuleBundles/" + ConfigManager.ConfigMain.configBundle) as MHModuleBundle;
	}

	public string BundleSlug
	{
		get { return name; }
	}

	private static MHModule CreateModule(ModuleEntry entry)
	{
		Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(entry.type)).FirstOrDefault(t => t != null);
		if (type == null) throw new UnityException("Unknown module " + entry.type);
		MHModule module = (MHModule)Activator.CreateInstance(type);
		var properties = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
			.Where(f => f.FieldType == typeof(MHModuleProperty))
			.Select(f => (MHModuleProperty)f.GetValue(module));
		foreach (var pair in entry.properties)
		{
			MHModuleProperty property = properties.FirstOrDefault(p => p.name == pair.key);
			if (property == null) throw new UnityException("Module " + entry.type + " has no property " + pair.key);
			property.value = pair.value;
		}
		return module;
	}

	/// <summary>
	/// Null when the bundle does not list the module.
	/// </summary>
	public static T GetModule<T>() where T : MHModule
	{
		return Modules.OfType<T>().FirstOrDefault();
	}

	public static void StartApp()
	{
		foreach (MHModule module in Modules)
		{
			Logger.Info("Starting module " + module.GetType().Name);
			module.AtStartApp();
		}
	}

	/// <summary>
	/// Forgets the loaded modules, so the next access reads the bundle again.
	/// </summary>
	public static void Unload()
	{
		loadedModules = null;
	}
}
