/*
 * Checks the core rules directly, without game objects: Balance validation and its formulas,
 * Motion.OwnDistance, Progression's level-ups, RunStaminaMeter's accounting and
 * ConfigurationState.Apply. Balance.Default and a default BalanceInput are the reference points,
 * so a changed default or formula fails here with exact numbers.
 */
using IronShoulders.Core;using Xunit;
public class BalanceTests{
[Fact]public void TryCreateRejectsEachBrokenRuleAndAcceptsTheDefaults(){Assert.True(Balance.TryCreate(new BalanceInput(),out var balance,out _));Assert.Equal(1.217,balance.RunMultiplier,3);
Assert.False(Balance.TryCreate(null,out _,out var error));Assert.Equal("Missing balance settings",error);
// Each rejection must leave balance null, with an error that starts with the broken rule's group;
// MinLoadRatio 0.6 equals the default full ratio.
foreach(var (input,message) in new[]{(new BalanceInput{WalkTrainingHours=1e308},"Training hours"),(new BalanceInput{MinLoadRatio=.6},"Load ratios"),(new BalanceInput{StaminaPerMeterReference=0},"Movement speed"),(new BalanceInput{MaxCarryBonus=-1},"Bonuses"),(new BalanceInput{WalkTrainingHours=28},"WalkTrainingHours must")}){Assert.False(Balance.TryCreate(input,out balance,out error));Assert.Null(balance);Assert.StartsWith(message,error);}}
/// <summary>
/// With ratios of 0.3 and 0.6, 135 of 300 is 0.45, halfway between them, hence 0.5; going over
/// capacity gives 0.
/// </summary>
[Fact]public void LoadFactorExperienceAndCarryBonusFollowTheirRules(){var balance=Balance.Default;Assert.Equal(.5,balance.LoadFactor(135,300),9);Assert.Equal(0,balance.LoadFactor(301,300));
// A factor of 0.4 scales the award to 0.4. Running multiplies it by RunMultiplier, and a last
// argument of 0.5 adds half the default 0.15 stamina bonus, hence 1.075.
Assert.Equal(balance.BaseXpPerSecond*.4,balance.Experience(1,.4,300,300,false,0),12);Assert.Equal(balance.BaseXpPerSecond*balance.RunMultiplier*1.075,balance.Experience(1,1,300,300,true,.5),12);
Assert.Equal(75,balance.CarryBonus(50),9);Assert.Equal(150,balance.CarryBonus(120),9);}
[Fact]public void OwnDistanceAllowsThreeTimesTheExpectedAndNoBlockOrNewSupport(){var start=new Point(0,0,0);var end=new Point(0,0,.6);
// With 0.2 expected, moves of up to three times that, 0.6, count; a block before or after the
// move, or no support, gives 0.
Assert.Equal(.6,Motion.OwnDistance(end,start,.2,MotionBlock.None,MotionBlock.None,true),9);Assert.Equal(0,Motion.OwnDistance(new Point(0,0,.61),start,.2,MotionBlock.None,MotionBlock.None,true));
Assert.Equal(0,Motion.OwnDistance(end,start,.2,MotionBlock.Swimming,MotionBlock.None,true));Assert.Equal(0,Motion.OwnDistance(end,start,.2,MotionBlock.None,MotionBlock.Attack,true));Assert.Equal(0,Motion.OwnDistance(end,start,.2,MotionBlock.None,MotionBlock.None,false));}
[Fact]public void ProgressionPassesLevelsKeepsTheLeftoverAndStopsAt100(){Assert.Equal(4.5,Progression.Cost(3),9);float level=0,accumulator=0;
// From level 0, 3.5 pays 1 for the first level and Cost(1) for the second, and the rest stays
// accumulated.
Assert.True(Progression.TryRaise(7,7,ref level,ref accumulator,3.5,1,1,out var leveled));Assert.True(leveled);Assert.Equal(2,level);Assert.Equal(3.5-1-Progression.Cost(1),accumulator,5);
level=99;Assert.True(Progression.TryRaise(7,7,ref level,ref accumulator,500,1,1,out leveled));Assert.Equal(100,level);Assert.Equal(0,accumulator);
Assert.False(Progression.TryRaise(1,7,ref level,ref accumulator,1,1,1,out leveled));
level=5;Assert.True(Progression.TryRaise(7,7,ref level,ref accumulator,100,1,1,out leveled,false));Assert.Equal(5,level);Assert.False(leveled);}
[Fact]public void RunStaminaMeterCountsOnlyDropsInsideTheSteppersRunCheck(){var meter=new RunStaminaMeter();object player=new object(),other=new object();meter.BeginStep(player);meter.Record(player,10,5);
var outside=meter.EnterRun(other);meter.Record(player,10,5);meter.Record(other,10,5);meter.ExitRun(outside);
// Only drops recorded for the stepping player between its EnterRun and ExitRun count: 3 to -1
// counts 3, floored at zero, and the rise from 2 to 4 counts nothing.
var previous=meter.EnterRun(player);meter.Record(player,3,-1);meter.Record(player,2,4);meter.ExitRun(previous);meter.Record(player,10,5);Assert.Equal(3,meter.EndStep());}
[Fact]public void ApplySetsEnabledEvenWhenTheBalanceIsRejectedAndKeepsThePreviousOne(){var state=new ConfigurationState();var previous=state.Current;
Assert.False(state.Apply(false,new BalanceInput{MinLoadRatio=.9},out var error));Assert.NotNull(error);Assert.False(state.Enabled);Assert.Same(previous,state.Current);}
}
