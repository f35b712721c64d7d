/*
 * Forwards saving and loading of LiveRecoveryConfig lists to the data provider given in the
 * constructor, adding no logic of its own.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DorbeVex.Library.LiveRecovery
{
    public class LiveRecoveryPresentationModel
    {

        ILiveRecoveryDataProvider _dataProvider;
        public LiveRecoveryPresentationModel(ILiveRecoveryDataProvider dataProvider)
        {
            _dataProvider = dataProvider;
        }


	    /// <summary>
	    /// Сохранить конфигурацию
	    /// </summary>
	    /// <param name="configCollection">Коллекция конфигураций</param>
        public void SaveConfig(IList<LiveRecoveryConfig> configCollection)
	    {
			// The whole collection is handed over in one call, and any validation is left to the
			// provider.
			_dataProvider.SaveConfig(configCollection);
	    }

	    /// <summary>
	    /// Загрузить конфигурацию
	    /// </summary>
	    public List<LiveRecoveryConfig> LoadConfig(long accountId)
	    {
	        return _dataProvider.LoadConfig(accountId);
	    }

    }
}
