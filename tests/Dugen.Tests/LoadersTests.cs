/*
 * Checks that data loaded from the game's files drives play: the "near" skill damaging a slime,
 * skill-tree levels bought with crystals and restored from a skill set, and the "shrine" room
 * placed with its object. Each test builds its level through DungeonTests.Level, so it shares the
 * cached data and the seeded dice.
 */
using Dugen;
using Xunit;

namespace Dugen.Tests
{
	public class LoadersTests
	{
		[Fact]
		public void NearSkillFromTheFileHitsAMonster()
		{
			DungeonProcessor processor;
			Dungeon d = DungeonTests.Level(1, 2, out processor);
			EquippedMonster player = d.GetPlayer();
			Monster slime = d.CreateMonster("slime", false, false);
			// Values are read before the skill is used. The damage must lie between power and
			// 3*power/2 in integer division: power 10 gives 10 to 15, power 5 gives 5 to 7. MP
			// must be unchanged.
			int hp = slime.GetStats().GetHP(), mp = player.GetStats().GetMP(), power = player.GetTrait(Trait.POWER);
			Assert.True(processor.ProcessSkillStep(player, slime, SkillFactory.GetInstance().GetSkill("near"), Direction.EAST));
			Assert.InRange(hp - slime.GetStats().GetHP(), power, 3 * power / 2);
			Assert.Equal(mp, player.GetStats().GetMP());
		}

		// bought and upgraded for crystals as LevelUpScene does, then restored from the skill set as SaveFile.Load does
		[Fact]
		public void SkillTreeSellsEachLevelForCrystalsAndRestoresItFromTheSkillSet()
		{
			DungeonProcessor processor;
			EquippedMonster player = DungeonTests.Level(1, 3, out processor).GetPlayer();
			SkillTree tree = SkillTree.GetInstance();
			// Calling InitSkillTree again further down resets u's current index to -1.
			tree.InitSkillTree();
			foreach (string name in new[] { "Warrior", "Rogue", "Cleric", "Mage" })
				Assert.True(tree.GetSkillsForClass(name).CalculatedUnlocked() > 0);
			Assert.Equal(0, tree.GetDefaultTabForClass(player.GetMonsterClass()));
			UpgradeableSkill u = tree.GetSkillsForClass("Warrior").GetBranch(0).GetUpgradeableSkill(0);
			Assert.True(u.unlockable && u.unlockCost == 0 && u.GetSkillCount() > 1);
			SkillSet skills = player.GetSkillSet();
			for (int level = 0; level < u.GetSkillCount(); level++)
			{
				// Each level adds exactly its price with AddCrystalls, and UseGoldIfHave must then
				// succeed in taking that price. The previous level's skill is removed, so the set
				// holds only the newest one.
				int price = u.GetCurrentPrice();
				player.AddCrystalls(price);
				Assert.True(price > 0 && player.UseGoldIfHave(price));
				if (level > 0)
					skills.RemoveSkill(u.infos[level - 1].skill);
				u.SetCurrentIndex(level);
				tree.UpdateDependent(u);
				skills.AddSkill(u.infos[level].skill);
			}
			tree.InitSkillTree();
			Assert.Equal(-1, u.GetCurrentIndex());
			// After the reset, UpdateBySkillSet must find the highest bought level from the set
			// alone: index GetSkillCount()-1.
			tree.UpdateBySkillSet(skills);
			Assert.Equal(u.GetSkillCount() - 1, u.GetCurrentIndex());
		}

		[Fact]
		public void RoomFromTheFileIsPlacedWithItsObject()
		{
			DungeonProcessor processor;
			Dungeon d = DungeonTests.Level(3, 4, out processor);
			PredefinedRoom room = RoomFactory.GetInstance().GetRoomDefinition("shrine");
			ObjectDefinitionStruct o = room.GetObjectsList()[0];
			DungeonPos cells = d.GetLarvasDimensions(), scale = d.GetRoomScales();
			int placed = 0;
			for (int x = 0; x < cells.X; x++)
			{
				for (int y = 0; y < cells.Y; y++)
				{
					if (d.GetRoomLarvas()[x, y].predefinedRoom != room)
						continue;
					// The room cell's origin (+1, +2, as in DungeonTests.AllReached) plus the
					// object's offset inside the room. Exactly one cell of level 3 with seed 4
					// holds the shrine.
					DungeonTile t = d.GetTile(x * scale.X + 1 + o.x, y * scale.Y + 2 + o.y);
					Assert.Equal(o.objDef.GetName(), t.GetDecoration().GetName());
					Assert.Equal(o.objDef.GetDecorationType(), t.GetDecoration().GetDecorationType());
					Assert.False(t.IsPassable());
					placed++;
				}
			}
			Assert.Equal(1, placed);
		}
	}
}
