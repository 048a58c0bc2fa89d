/*
 * Holds the game-independent balance math: settings validation, experience per interval, carry
 * bonus, filtering of own travel, running stamina bookkeeping and the level cost curve.
 * ConfigurationState keeps the last Balance that passed TryCreate, and Progression.TryRaise spends
 * the experience against Cost.
 */
using System; using System.Collections.Generic; namespace IronShoulders.Core{public struct Point{public readonly double X,Y,Z;
public Point(double x,double y,double z){X=x;Y=y;Z=z;}
public static double Distance(Point a,Point b){double x=a.X-b.X,y=a.Y-b.Y,z=a.Z-b.Z;return Math.Sqrt(x*x+y*y+z*z);}
}
public sealed class BalanceInput{public double WalkTrainingHours=35,RunTrainingHours=25,MinLoadRatio=.30,FullLoadRatio=.60,MovementSpeedForFullXp=1,StaminaBonusMax=.15,StaminaPerMeterReference=1,MaxCarryBonus=150;}
public sealed class Balance{
public readonly double WalkTrainingHours,RunTrainingHours,MinLoadRatio,FullLoadRatio,MovementSpeedForFullXp,StaminaBonusMax,StaminaPerMeterReference,MaxCarryBonus,BaseXpPerSecond,RunMultiplier;
/// <summary>
/// BaseXpPerSecond lets WalkTrainingHours of full-load walking reach level 100 at multipliers of 1.
/// With the defaults, RunMultiplier is 35/(25*1.15) ≈ 1.217, and times the full 1.15 bonus that
/// gives 1.4, so running lasts 25 hours.
/// </summary>
private Balance(BalanceInput input){WalkTrainingHours=input.WalkTrainingHours;RunTrainingHours=input.RunTrainingHours;MinLoadRatio=input.MinLoadRatio;FullLoadRatio=input.FullLoadRatio;MovementSpeedForFullXp=input.MovementSpeedForFullXp;StaminaBonusMax=input.StaminaBonusMax;StaminaPerMeterReference=input.StaminaPerMeterReference;MaxCarryBonus=input.MaxCarryBonus;BaseXpPerSecond=Progression.TotalCost/(WalkTrainingHours*3600);RunMultiplier=WalkTrainingHours/(RunTrainingHours*(1+StaminaBonusMax));}
public static Balance Default=>new Balance(new BalanceInput());public static bool Finite(double value){return !double.IsNaN(value)&&!double.IsInfinity(value);}static bool Positive(double value){return Finite(value)&&value>0;}
public static bool TryCreate(BalanceInput input,out Balance result,out string error){result=null;error=null;
// Checks stop at the first failing rule; multiplying hours by 3600 also rejects values whose
// seconds overflow, and the last rule keeps RunMultiplier at or above 1.
if(input==null)error="Missing balance settings";
else if(!Positive(input.WalkTrainingHours*3600)||!Positive(input.RunTrainingHours*3600))error="Training hours must be finite and positive";
else if(!Finite(input.MinLoadRatio)||!Finite(input.FullLoadRatio)||input.MinLoadRatio<0||input.MinLoadRatio>=input.FullLoadRatio||input.FullLoadRatio>1)error="Load ratios must satisfy 0 <= MinLoadRatio < FullLoadRatio <= 1";
else if(!Positive(input.MovementSpeedForFullXp)||!Positive(input.StaminaPerMeterReference))error="Movement speed and stamina reference must be finite and positive";
else if(!Finite(input.StaminaBonusMax)||input.StaminaBonusMax<0||!Finite(input.MaxCarryBonus)||input.MaxCarryBonus<0||input.MaxCarryBonus>float.MaxValue/2)error="Bonuses must be finite, nonnegative and representable by the game";
else if(!Positive(input.RunTrainingHours*(1+input.StaminaBonusMax))||input.WalkTrainingHours<input.RunTrainingHours*(1+input.StaminaBonusMax))error="WalkTrainingHours must be >= RunTrainingHours * (1 + StaminaBonusMax)";
if(error!=null)return false;
var balance=new Balance(input);
// The largest possible gain per second must still fit a float.
if(!Positive(balance.BaseXpPerSecond)||!Positive(balance.RunMultiplier)||balance.BaseXpPerSecond*balance.RunMultiplier*(1+balance.StaminaBonusMax)>float.MaxValue||balance.BaseXpPerSecond>float.MaxValue){error="Derived experience rate is outside the supported range";return false;}result=balance;return true;
}
/// <summary>
/// Load gives 0 at or below MinLoadRatio and 1 from FullLoadRatio up; for example, 135 of 300 is
/// 0.45, giving (0.45-0.3)/0.3 = 0.5. Any load above capacity gives 0.
/// </summary>
public double LoadFactor(double weight,double capacity){if(!Finite(weight)||!Positive(capacity)||weight<0||weight>capacity)return 0;return Clamp01((weight/capacity-MinLoadRatio)/(FullLoadRatio-MinLoadRatio));}
public double Experience(double seconds,double distance,double weight,double capacity,bool running,double stamina){
// Active time is capped by distance over the required speed: 0.02 s covering 0.01 m at 1 m/s
// counts 0.01 s. Spending 0.03 stamina over 0.06 m reaches 0.5 of the reference, giving a bonus of
// 1.075.
if(!Positive(seconds)||!Positive(distance))return 0;double effective=Math.Min(seconds,distance/MovementSpeedForFullXp),runBonus=running&&Finite(stamina)&&stamina>0?1+StaminaBonusMax*Clamp01(stamina/distance/StaminaPerMeterReference):1;
double result=BaseXpPerSecond*effective*LoadFactor(weight,capacity)*(running?RunMultiplier:1)*runBonus;return Finite(result)&&result>0&&result<=float.MaxValue?result:0;
}
/// <summary>
/// Level 40 with the default maximum gives 60; the level is clamped to 0..100.
/// </summary>
public double CarryBonus(double learnedLevel){if(!Finite(learnedLevel))return 0;return MaxCarryBonus*Clamp01(learnedLevel/100);}
public static double Clamp01(double value){return Math.Max(0,Math.Min(1,value));}
}
public sealed class ConfigurationState{
public Balance Current{get;private set;}=Balance.Default;public bool Enabled{get;private set;}=true;
/// <summary>
/// Enabled is updated even when the input is rejected, while Current keeps the previous valid
/// Balance.
/// </summary>
public bool Apply(bool enabled,BalanceInput input,out string error){Enabled=enabled;Balance next;if(!Balance.TryCreate(input,out next,out error))return false;Current=next;return true;}
}
public sealed class RunStaminaMeter{
object actor,context;bool active;double spent;
public void BeginStep(object owner){Reset();actor=owner;active=true;}
public object EnterRun(object owner){object previous=context;context=owner;return previous;}
public void ExitRun(object previous){context=previous;}
/// <summary>
/// Only drops recorded for the step's actor while it is also the run context count, with negative
/// values taken as 0.
/// </summary>
public void Record(object owner,double before,double after){if(active&&actor==owner&&context==owner&&Balance.Finite(before)&&Balance.Finite(after)&&before>after)spent+=Math.Max(0,before)-Math.Max(0,after);}
public double EndStep(){double value=spent;Reset();return value;}
public void Reset(){active=false;actor=context=null;spent=0;}
}
public static class Motion{
public static double OwnDistance(Point current,Point carriedStart,double expectedDistance,MotionBlock start,MotionBlock end,bool sameSupport){
// Travel beyond three times the expected distance, or beyond 0.25 m if that is larger, scores 0;
// with 0.2 m expected, the limit is 0.6 m.
if(start!=MotionBlock.None||end!=MotionBlock.None||!sameSupport||!Balance.Finite(expectedDistance)||expectedDistance<0)return 0;double d=Point.Distance(current,carriedStart),maximum=Math.Max(.25,expectedDistance*3);return Balance.Finite(d)&&d<=maximum?d:0;
}
}
public static class Progression{
/// <summary>
/// Cost to leave a level: level 0 costs 1, level 1 about 1.91, level 99 costs 500.5.
/// </summary>
public static double Cost(double level){return .5*Math.Pow(Math.Floor(level+1),1.5)+.5;}
static double SumCost(){double t=0;for(int level=0;level<100;level++)t+=Cost(level);return t;}
public static readonly double TotalCost=SumCost();
public static bool TryRaise(int skill,int carryingSkill,ref float level,ref float accumulator,double factor,double increaseStep,double worldMultiplier,out bool leveled,bool enabled=true){
// Returns false only for other skills. Each raise is pooled with the accumulator and can pass
// several levels: at level 0 with 0.5 stored, a raise of 0.6 gives 1.1, reaches level 1 and keeps
// 0.1.
leveled=false;if(skill!=carryingSkill)return false;if(!enabled)return true;double raise=factor*increaseStep*worldMultiplier;if(!Balance.Finite(raise)||raise<=0)return true;if(!Balance.Finite(level)||level<0)level=0;if(level>=100){level=100;accumulator=0;return true;}double pool=(Balance.Finite(accumulator)&&accumulator>0?accumulator:0)+raise;while(level<100&&pool>=Cost(level)){pool-=Cost(level);level=Math.Min(100,level+1);leveled=true;}accumulator=level>=100?0:(float)pool;return true;
}}}
