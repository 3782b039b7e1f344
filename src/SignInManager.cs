/*
 * Copies all the loaded config entries into a new list.
 */
using System.Collections.Generic;
using ValsaNor;

public class SignInManager : ConfigManager {
	public List<ConfigData> GetList() {
		List<ConfigData> list = new List<ConfigData> ();
		dataDict.MergeTo (list);
		return list;
	}
}
