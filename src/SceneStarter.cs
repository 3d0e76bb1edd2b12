using UnityEngine;
#if UNITY_ANALYTICS
using UnityEngine.Analytics;
#endif

using Jalbelio.Base;


public class SceneStarter : MonoBehaviour
{
	public OpponentsTable table;
		private static string LOG_LOCATION = "OpponentsDBHelper ";
		void WarningsClear()
		{
			if(LOG_LOCATION == "OpponentsDBHelper ") { }
		}
		#region Unity

	    //Called second start
	    void Start()
	    {

		DBHelper helper = MHDBManager.GetHelper();
		helper.Register<OpponentsTable.OpponentsSchema>(new OpponentsTable(helper));

		MHSessionID sessionID = new MHSessionID();
	
	}

        #endregion

}
