/*
 * The values of the common config table (CommonCsv) by type, as ClientCommonCsvReader reads them;
 * a type not read yet has the value 0.
 */
using System.Collections.Generic;
using GCGame.Table;

namespace Games
{
    public class GlobalConfigManager
    {
        private static GlobalConfigManager s_instance;

        private readonly Dictionary<COMMON_CSV_TYPE, COMMON_CSV_Config> m_common = new Dictionary<COMMON_CSV_TYPE, COMMON_CSV_Config>();

        public static GlobalConfigManager Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new GlobalConfigManager();
                }
                return s_instance;
            }
        }

        public COMMON_CSV_Config GetCommonCsvConfigByType(COMMON_CSV_TYPE type)
        {
            COMMON_CSV_Config config;
            if (!m_common.TryGetValue(type, out config))
            {
                config = new COMMON_CSV_Config();
                config.Id = (int)type;
                config.mType = type;
                m_common.Add(type, config);
            }
            return config;
        }
    }
}
