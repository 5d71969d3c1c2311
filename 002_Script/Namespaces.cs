/*
 * Namespaces that first-commit files import but that nothing else declares; declaring them lets the
 * using directives bind (types put in them elsewhere merge in). Left out on purpose: GameData (a
 * class, not a namespace) and Game.UI / Game.UI.UIComponent (a namespace Game would clash with the
 * class Game).
 */
namespace AssetPipeline { }
namespace Battle { }
namespace C_LanguageHelper { }
namespace CombatCommand { }
namespace Common { }
namespace config { }
namespace CrossServerBattle { }
namespace fastJSON { }
namespace Games.Arena { }
namespace Games.ArmyGroup { }
namespace Games.CareerMange { }
namespace Games.Chart { }
namespace Games.Dungeon { }
namespace Games.FinancingManificate { }
namespace Games.GlobalDefine { }
namespace Games.Item { }
namespace Games.LevelData { }
namespace Games.Mall { }
namespace Games.TableData { }
namespace Games.WorldMap { }
namespace GameCore { }
namespace GameCsvConfig { }
namespace Garnelor { }
namespace Geometries { }
namespace GCGame { }
namespace GCGame.Table { }
namespace HRGUI { }
namespace ManagedDataCollectionForClient { }
namespace Module.EventSys { }
namespace Module.Log { }
namespace name.fraser.neil.plugins.tablelayout { }
namespace Protocol { }
namespace Script.LuaArchived { }
namespace UMS.DataModel { }
namespace VALSANEX.Core { }
namespace VALSANEX.Logic { }
namespace VALSANEX.UI { }
