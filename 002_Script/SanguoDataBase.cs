/*
 * Base of the game's static data tables (FiefActivityStaticData and the like).
 */
public abstract class SanguoDataBase
{
}
