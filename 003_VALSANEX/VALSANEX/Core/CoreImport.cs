/*
 * ResourceMgr.cs, CacheObject.cs, UIUpgradeView.cs and GameLogicExport2Lua.cs name VALSANEX.Core types
 * (PathProvider, UabResourceMap, CacheType, ELanguage, HttpRequest …) without importing the namespace,
 * while GameInitializer.cs and HotBytesDownloader.cs import it: the namespace is imported project-wide.
 */
global using VALSANEX.Core;
