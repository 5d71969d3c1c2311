/*
 * Ids of the cost calculators (the rows of CalculatorId.csv) that systems register with
 * GlobalCostCalculatorManager; the ids come from the table, so the enum names none itself.
 */
namespace Games
{
    public enum COST_CALCULATOR_ID
    {
    }
}
