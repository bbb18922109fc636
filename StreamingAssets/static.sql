-- Static data of the game, loaded into an in-memory SQLite database by
-- Framework.SQLite3.StaticData. Each table is read by the class of the same name; the
-- columns follow its properties. Ids: levels 10000000 + planet * 10000 + number (10010001),
-- planets the same with number 0, items 2xxxxxxx (gold 20000001, hearts 2000001x, level tools 202xxxxx,
-- props 203xxxxx, avatars 2040xxxx, borders 2041xxxx, card fronts 20500001-20500004,
-- card backs 20500005-20500010), festival items 3xxxxxxx.

CREATE TABLE Item (ID INTEGER PRIMARY KEY NOT NULL, Name, Des, Icon, Type, UnlockInfo, ItemBuyInfo);
INSERT INTO Item VALUES (20000001, 'Coins', 'Gold coins', 'coin', 0, 0, 0);
INSERT INTO Item VALUES (20000002, 'Pile of Coins', '1000 coins', 'gold_1', 0, 0, 1);
INSERT INTO Item VALUES (20000003, 'Bag of Coins', '2500 coins', 'gold_2', 0, 0, 2);
INSERT INTO Item VALUES (20000004, 'Chest of Coins', '6000 coins', 'gold_3', 0, 0, 3);
INSERT INTO Item VALUES (20000005, 'Vault of Coins', '15000 coins', 'gold_4', 0, 0, 4);
INSERT INTO Item VALUES (20000010, 'Space Battery', 'One life', 'heart', 0, 0, 0);
INSERT INTO Item VALUES (20000011, 'Space Battery', 'One life', 'heart', 0, 1, 0);
INSERT INTO Item VALUES (20000012, 'Full Battery', 'Refill all lives', 'heart_full', 0, 2, 0);
INSERT INTO Item VALUES (20200001, 'Wild Start', 'Starts the level with a wild card', 'tool_1', 0, 10, 0);
INSERT INTO Item VALUES (20200002, 'Extra Cards', 'Five more cards in the stock', 'tool_2', 0, 11, 0);
INSERT INTO Item VALUES (20200003, 'Time Bonus', 'More time on the clock', 'tool_3', 0, 12, 0);
INSERT INTO Item VALUES (20200004, 'Streak Keeper', 'Keeps the streak once', 'tool_4', 0, 13, 0);
INSERT INTO Item VALUES (20200005, 'Double Gold', 'Doubles the gold of the level', 'tool_5', 0, 14, 0);
INSERT INTO Item VALUES (20200006, 'Peek', 'Shows the covered cards', 'tool_6', 0, 15, 0);
INSERT INTO Item VALUES (20200007, 'Clear Row', 'Clears the lowest row', 'tool_7', 0, 16, 0);
INSERT INTO Item VALUES (20300001, 'Laser Gun', 'Removes one card', 'laser_gun', 0, 20, 10);
INSERT INTO Item VALUES (20300002, 'Rabbit Joker', 'A wild card', 'rabbit_joker', 0, 21, 11);
INSERT INTO Item VALUES (20300003, 'Hint', 'Lights up the cards that can be played', 'hint', 0, 22, 12);
INSERT INTO Item VALUES (20300004, 'Freeze', 'Stops the clock for the level', 'freeze', 0, 23, 13);
INSERT INTO Item VALUES (20300005, 'Add Time', 'Adds time', 'add_time', 0, 0, 0);
INSERT INTO Item VALUES (20300006, 'Clear Doubles', 'Clears every card that takes two hits', 'clear_doubles', 0, 0, 0);
INSERT INTO Item VALUES (20300007, 'Defuse', 'Removes the bombs', 'defuse', 0, 24, 0);
INSERT INTO Item VALUES (20300008, 'Extra Card', 'One more card', 'extra_card', 0, 0, 0);
INSERT INTO Item VALUES (20300009, 'Shuffle', 'Shuffles the open cards', 'shuffle', 0, 25, 0);
INSERT INTO Item VALUES (20300010, 'Magnet', 'Clears the paired double cards', 'magnet', 0, 0, 0);
INSERT INTO Item VALUES (20300011, 'Rocket', 'Clears the paired cards', 'rocket', 0, 0, 0);
INSERT INTO Item VALUES (20300012, 'Star', 'Turns every card face up', 'star', 0, 26, 0);
INSERT INTO Item VALUES (20400001, 'Astronaut', 'Avatar', 'figure_1', 0, 30, 0);
INSERT INTO Item VALUES (20400002, 'Rabbit', 'Avatar', 'figure_2', 0, 0, 0);
INSERT INTO Item VALUES (20400003, 'Alien', 'Avatar', 'figure_3', 0, 31, 0);
INSERT INTO Item VALUES (20400004, 'Robot', 'Avatar', 'figure_4', 0, 32, 0);
INSERT INTO Item VALUES (20410001, 'Plain Border', 'Border', 'border_1', 0, 0, 0);
INSERT INTO Item VALUES (20410002, 'Silver Border', 'Border', 'border_2', 0, 33, 0);
INSERT INTO Item VALUES (20410003, 'Gold Border', 'Border', 'border_3', 0, 34, 0);
INSERT INTO Item VALUES (20500001, 'Classic Front', 'Card front', 'front_1', 0, 0, 0);
INSERT INTO Item VALUES (20500002, 'Neon Front', 'Card front', 'front_2', 0, 40, 0);
INSERT INTO Item VALUES (20500003, 'Star Front', 'Card front', 'front_3', 0, 41, 0);
INSERT INTO Item VALUES (20500004, 'Ice Front', 'Card front', 'front_4', 0, 42, 0);
INSERT INTO Item VALUES (20500005, 'Classic Back', 'Card back', 'back_5', 0, 0, 0);
INSERT INTO Item VALUES (20500006, 'Planet Back', 'Card back', 'back_6', 0, 43, 0);
INSERT INTO Item VALUES (20500007, 'Comet Back', 'Card back', 'back_7', 0, 44, 0);
INSERT INTO Item VALUES (20500008, 'Galaxy Back', 'Card back', 'back_8', 0, 45, 0);
INSERT INTO Item VALUES (20500009, 'Moon Card Back', 'Card back', 'back_9', 0, 46, 0);
INSERT INTO Item VALUES (20500010, 'Sun Back', 'Card back', 'back_10', 0, 47, 0);
INSERT INTO Item VALUES (30000001, 'Santa', 'The festival final gift', 'santa', 0, 0, 0);
INSERT INTO Item VALUES (30000002, 'Snowflake', 'Festival tool of planet 1', 'snowflake', 0, 0, 0);
INSERT INTO Item VALUES (30000003, 'Candy Cane', 'Festival tool of planet 2', 'candy', 0, 0, 0);

CREATE TABLE ItemUnlockInfo (ID INTEGER PRIMARY KEY NOT NULL, UnlockType, NeedINum, ActualNeedNum, Type);
INSERT INTO ItemUnlockInfo VALUES (1, 1, 60, 60, 0);
INSERT INTO ItemUnlockInfo VALUES (2, 1, 250, 250, 0);
INSERT INTO ItemUnlockInfo VALUES (10, 1, 100, 100, 0);
INSERT INTO ItemUnlockInfo VALUES (11, 1, 150, 150, 0);
INSERT INTO ItemUnlockInfo VALUES (12, 1, 120, 120, 0);
INSERT INTO ItemUnlockInfo VALUES (13, 1, 200, 200, 1);
INSERT INTO ItemUnlockInfo VALUES (14, 1, 300, 300, 0);
INSERT INTO ItemUnlockInfo VALUES (15, 1, 80, 80, 0);
INSERT INTO ItemUnlockInfo VALUES (16, 1, 250, 250, 0);
INSERT INTO ItemUnlockInfo VALUES (20, 1, 200, 200, 1);
INSERT INTO ItemUnlockInfo VALUES (21, 1, 150, 150, 0);
INSERT INTO ItemUnlockInfo VALUES (22, 1, 250, 250, 0);
INSERT INTO ItemUnlockInfo VALUES (23, 1, 100, 100, 0);
INSERT INTO ItemUnlockInfo VALUES (24, 1, 150, 150, 0);
INSERT INTO ItemUnlockInfo VALUES (25, 1, 200, 200, 0);
INSERT INTO ItemUnlockInfo VALUES (26, 1, 300, 300, 0);
INSERT INTO ItemUnlockInfo VALUES (30, 1, 500, 500, 0);
INSERT INTO ItemUnlockInfo VALUES (31, 2, 6, 6, 0);
INSERT INTO ItemUnlockInfo VALUES (32, 8, 1, 1, 0);
INSERT INTO ItemUnlockInfo VALUES (33, 1, 800, 800, 1);
INSERT INTO ItemUnlockInfo VALUES (34, 2, 12, 12, 0);
INSERT INTO ItemUnlockInfo VALUES (40, 1, 1000, 1000, 1);
INSERT INTO ItemUnlockInfo VALUES (41, 2, 9, 9, 0);
INSERT INTO ItemUnlockInfo VALUES (42, 8, 1, 1, 0);
INSERT INTO ItemUnlockInfo VALUES (43, 1, 600, 600, 0);
INSERT INTO ItemUnlockInfo VALUES (44, 2, 6, 6, 0);
INSERT INTO ItemUnlockInfo VALUES (45, 1, 1200, 1200, 1);
INSERT INTO ItemUnlockInfo VALUES (46, 2, 15, 15, 0);
INSERT INTO ItemUnlockInfo VALUES (47, 8, 1, 1, 0);

CREATE TABLE ItemBuyInfo (ID INTEGER PRIMARY KEY NOT NULL, BuyType, ItemNum, ItemActualNum, Price, AndroidCode);
INSERT INTO ItemBuyInfo VALUES (1, 1, 1000, 1000, '0.99', 'tripeaks.gold1');
INSERT INTO ItemBuyInfo VALUES (2, 2, 2750, 2500, '1.99', 'tripeaks.gold2');
INSERT INTO ItemBuyInfo VALUES (3, 2, 7200, 6000, '4.99', 'tripeaks.gold3');
INSERT INTO ItemBuyInfo VALUES (4, 1, 19500, 15000, '9.99', 'tripeaks.gold4');
INSERT INTO ItemBuyInfo VALUES (10, 1, 3, 3, '0.99', 'tripeaks.laser3');
INSERT INTO ItemBuyInfo VALUES (11, 1, 3, 3, '0.99', 'tripeaks.joker3');
INSERT INTO ItemBuyInfo VALUES (12, 1, 3, 3, '0.99', 'tripeaks.bomb3');
INSERT INTO ItemBuyInfo VALUES (13, 1, 3, 3, '0.99', 'tripeaks.undo3');

CREATE TABLE ItemSkill (ID INTEGER PRIMARY KEY NOT NULL, Num);
INSERT INTO ItemSkill VALUES (40000001, 5);
INSERT INTO ItemSkill VALUES (40000002, 3);

CREATE TABLE Planet (ID INTEGER PRIMARY KEY NOT NULL, Name, resId, MapResource);
INSERT INTO Planet VALUES (10010000, 'Moon', 1, '255|230|150');
INSERT INTO Planet VALUES (10020000, 'Mars', 2, '255|128|64');
INSERT INTO Planet VALUES (10030000, 'Coming Soon', 3, '128|128|255');

CREATE TABLE Level (ID INTEGER PRIMARY KEY NOT NULL, Name, StageCostGold, UsableCardNum, JokerCardNum, ExtraCardNum, ExtraGetCardNum, HandCardBombNum, HandCardBombTime, BombRemoveCardNum, StarScore, CountdownTime, SelectableTool, CardRemoveInitial, CardRemovePara, ExtraCardCost, CostInterval, CostThreshold, BackoutCost, BackoutCostInterval, BackoutCostThreshold, CardRemoveBasePoint, StreakPointInterval, HandCardPoint, HandCardGold, HandCardInterval, AddGoldInterval, AddGoldLimit, PointPerSecond, StreakBonus, NewCardSpace);
INSERT INTO Level VALUES (10000000, '10000000', 0, 11, 0, 0, 0, 0, 10, 3, '0|0|0', 0, '', 10, 1.2, 100, 50, 500, 50, 25, 300, 100, 50, 200, 5, 1, 1, 500, 10, '1|2|3', 0);
INSERT INTO Level VALUES (10010001, '10010001', 100, 20, 0, 5, 0, 0, 10, 3, '3500|6500|10000', 0, '20300003|20300009|20300012', 10, 1.2, 100, 50, 500, 50, 25, 300, 100, 50, 200, 5, 1, 1, 500, 10, '1|2|3', 0);
INSERT INTO Level VALUES (10010002, '10010002', 100, 20, 0, 5, 0, 0, 10, 3, '4000|7000|11000', 0, '20300003|20300009|20300012', 10, 1.2, 100, 50, 500, 50, 25, 300, 100, 50, 200, 5, 1, 1, 500, 10, '1|2|3', 0);
INSERT INTO Level VALUES (10010003, '10010003', 100, 20, 0, 5, 0, 0, 10, 3, '4500|7500|12000', 0, '20300003|20300009|20300012', 10, 1.2, 100, 50, 500, 50, 25, 300, 100, 50, 200, 5, 1, 1, 500, 10, '1|2|3', 1);
INSERT INTO Level VALUES (10010004, '10010004', 100, 20, 0, 5, 0, 0, 10, 3, '5000|8000|12500', 0, '20300003|20300009|20300012', 10, 1.2, 100, 50, 500, 50, 25, 300, 100, 50, 200, 5, 1, 1, 500, 10, '1|2|3', 1);
INSERT INTO Level VALUES (10010005, '10010005', 100, 20, 0, 5, 0, 0, 10, 3, '5500|8500|13000', 0, '20300003|20300009|20300012', 10, 1.2, 100, 50, 500, 50, 25, 300, 100, 50, 200, 5, 1, 1, 500, 10, '1|2|3', 1);
INSERT INTO Level VALUES (10010006, '10010006', 100, 20, 0, 5, 0, 0, 10, 3, '6000|9000|13500', 0, '20300003|20300009|20300012', 10, 1.2, 100, 50, 500, 50, 25, 300, 100, 50, 200, 5, 1, 1, 500, 10, '1|2|3', 1);
INSERT INTO Level VALUES (10010007, '10010007', 100, 20, 0, 5, 0, 0, 10, 3, '6500|9500|14000', 0, '20300003|20300009|20300012', 10, 1.2, 100, 50, 500, 50, 25, 300, 100, 50, 200, 5, 1, 1, 500, 10, '1|2|3', 1);
INSERT INTO Level VALUES (10020001, '10020001', 200, 20, 0, 5, 0, 1, 10, 3, '5000|8000|13000', 180, '20300003|20300004|20300007', 10, 1.2, 100, 50, 500, 50, 25, 300, 100, 50, 200, 5, 1, 1, 500, 10, '1|2|3', 0);
INSERT INTO Level VALUES (10020002, '10020002', 200, 20, 0, 5, 0, 1, 10, 3, '5500|8500|14000', 180, '20300003|20300004|20300007', 10, 1.2, 100, 50, 500, 50, 25, 300, 100, 50, 200, 5, 1, 1, 500, 10, '1|2|3', 0);
INSERT INTO Level VALUES (10020003, '10020003', 200, 20, 0, 5, 0, 1, 10, 3, '6000|9000|15000', 180, '20300012|20300004|20300007', 10, 1.2, 100, 50, 500, 50, 25, 300, 100, 50, 200, 5, 1, 1, 500, 10, '1|2|3', 1);
INSERT INTO Level VALUES (10020004, '10020004', 100, 24, 0, 5, 0, 0, 10, 3, '500|1000|1500', 0, '20300003|20300009|20300012', 10, 1.2, 100, 50, 500, 50, 25, 300, 100, 50, 200, 5, 1, 1, 500, 10, '1|2|3', 0);
INSERT INTO Level VALUES (10020005, '10020005', 200, 20, 0, 5, 0, 1, 10, 3, '6500|9500|15500', 180, '20300003|20300004|20300007', 10, 1.2, 100, 50, 500, 50, 25, 300, 100, 50, 200, 5, 1, 1, 500, 10, '1|2|3', 0);
INSERT INTO Level VALUES (10020006, '10020006', 200, 20, 0, 5, 0, 1, 10, 3, '7000|10000|16000', 180, '20300012|20300004|20300007', 10, 1.2, 100, 50, 500, 50, 25, 300, 100, 50, 200, 5, 1, 1, 500, 10, '1|2|3', 0);
INSERT INTO Level VALUES (10020007, '10020007', 200, 20, 0, 5, 0, 1, 10, 3, '7500|10500|16500', 180, '20300003|20300004|20300007', 10, 1.2, 100, 50, 500, 50, 25, 300, 100, 50, 200, 5, 1, 1, 500, 10, '1|2|3', 0);
INSERT INTO Level VALUES (10020008, '10020008', 200, 20, 0, 5, 0, 1, 10, 3, '8000|11000|17000', 180, '20300012|20300004|20300007', 10, 1.2, 100, 50, 500, 50, 25, 300, 100, 50, 200, 5, 1, 1, 500, 10, '1|2|3', 0);
INSERT INTO Level VALUES (10020009, '10020009', 200, 20, 0, 5, 0, 1, 10, 3, '8500|11500|17500', 180, '20300003|20300004|20300007', 10, 1.2, 100, 50, 500, 50, 25, 300, 100, 50, 200, 5, 1, 1, 500, 10, '1|2|3', 0);
INSERT INTO Level VALUES (10020010, '10020010', 200, 20, 0, 5, 0, 1, 10, 3, '9000|12000|18000', 180, '20300012|20300004|20300007', 10, 1.2, 100, 50, 500, 50, 25, 300, 100, 50, 200, 5, 1, 1, 500, 10, '1|2|3', 0);

CREATE TABLE MileStone (ID INTEGER PRIMARY KEY NOT NULL, Planet, UnlockLevel);
INSERT INTO MileStone VALUES (1, 10010000, 10010003);
INSERT INTO MileStone VALUES (2, 10020000, 10020003);

CREATE TABLE Achievement (ID INTEGER PRIMARY KEY NOT NULL, Name, Type, Icon, Des, Comment, Progress, RewardID, RewardNum);
INSERT INTO Achievement VALUES (1, 'Explorer', 1, 'achi_0', 'Explorer', 'Explorer', '1|2|3', '20000001&20000001|20300001&20000001|20300002', '50&100|1&200|1');
INSERT INTO Achievement VALUES (2, 'Star Collector', 1, 'achi_1', 'Star Collector', 'Star Collector', '3|9|18', '20000001&20000001|20300001&20000001|20300002', '50&100|1&200|1');
INSERT INTO Achievement VALUES (3, 'Achiever', 1, 'achi_2', 'Achiever', 'Achiever', '1|2|3', '20000001&20000001|20300001&20000001|20300002', '50&100|1&200|1');
INSERT INTO Achievement VALUES (4, 'Gold Hoarder', 1, 'achi_3', 'Gold Hoarder', 'Gold Hoarder', '1|2|3', '20000001&20000001|20300001&20000001|20300002', '50&100|1&200|1');
INSERT INTO Achievement VALUES (5, 'Sharer', 1, 'achi_4', 'Sharer', 'Sharer', '1|2|3', '20000001&20000001|20300001&20000001|20300002', '50&100|1&200|1');
INSERT INTO Achievement VALUES (6, 'Streak Master', 1, 'achi_5', 'Streak Master', 'Streak Master', '1|2|3', '20000001&20000001|20300001&20000001|20300002', '50&100|1&200|1');
INSERT INTO Achievement VALUES (7, 'Laser User', 1, 'achi_6', 'Laser User', 'Laser User', '1|2|3', '20000001&20000001|20300001&20000001|20300002', '50&100|1&200|1');
INSERT INTO Achievement VALUES (8, 'Joker User', 1, 'achi_7', 'Joker User', 'Joker User', '1|2|3', '20000001&20000001|20300001&20000001|20300002', '50&100|1&200|1');
INSERT INTO Achievement VALUES (9, 'Bomb User', 2, 'achi_8', 'Bomb User', 'Bomb User', '1|2|3', '20000001&20000001|20300001&20000001|20300002', '50&100|1&200|1');
INSERT INTO Achievement VALUES (13, 'Speed Runner', 2, 'achi_9', 'Speed Runner', 'Speed Runner', '60|30|10', '20000001&20000001|20300001&20000001|20300002', '50&100|1&200|1');
INSERT INTO Achievement VALUES (14, 'Undo User', 2, 'achi_10', 'Undo User', 'Undo User', '1|2|3', '20000001&20000001|20300001&20000001|20300002', '50&100|1&200|1');
INSERT INTO Achievement VALUES (16, 'Card Saver', 2, 'achi_11', 'Card Saver', 'Card Saver', '60|30|10', '20000001&20000001|20300001&20000001|20300002', '50&100|1&200|1');
INSERT INTO Achievement VALUES (17, 'Time Adder', 2, 'achi_12', 'Time Adder', 'Time Adder', '1|2|3', '20000001&20000001|20300001&20000001|20300002', '50&100|1&200|1');
INSERT INTO Achievement VALUES (18, 'Shuffler', 2, 'achi_13', 'Shuffler', 'Shuffler', '1|2|3', '20000001&20000001|20300001&20000001|20300002', '50&100|1&200|1');
INSERT INTO Achievement VALUES (19, 'Hinter', 2, 'achi_14', 'Hinter', 'Hinter', '1|2|3', '20000001&20000001|20300001&20000001|20300002', '50&100|1&200|1');
INSERT INTO Achievement VALUES (20, 'Freezer', 2, 'achi_15', 'Freezer', 'Freezer', '1|2|3', '20000001&20000001|20300001&20000001|20300002', '50&100|1&200|1');
INSERT INTO Achievement VALUES (21, 'Big Spender', 3, 'achi_16', 'Big Spender', 'Big Spender', '1|2|3', '20000001&20000001|20300001&20000001|20300002', '50&100|1&200|1');
INSERT INTO Achievement VALUES (22, 'Ad Watcher', 3, 'achi_17', 'Ad Watcher', 'Ad Watcher', '1|2|3', '20000001&20000001|20300001&20000001|20300002', '50&100|1&200|1');
INSERT INTO Achievement VALUES (23, 'Rocketeer', 3, 'achi_18', 'Rocketeer', 'Rocketeer', '1|2|3', '20000001&20000001|20300001&20000001|20300002', '50&100|1&200|1');
INSERT INTO Achievement VALUES (24, 'Front Collector', 3, 'achi_19', 'Front Collector', 'Front Collector', '1|2|3', '20000001&20000001|20300001&20000001|20300002', '50&100|1&200|1');
INSERT INTO Achievement VALUES (25, 'Back Collector', 3, 'achi_20', 'Back Collector', 'Back Collector', '1|2|3', '20000001&20000001|20300001&20000001|20300002', '50&100|1&200|1');
INSERT INTO Achievement VALUES (26, 'New Name', 3, 'achi_21', 'New Name', 'New Name', '1|2|3', '20000001&20000001|20300001&20000001|20300002', '50&100|1&200|1');
INSERT INTO Achievement VALUES (27, 'Battery Buyer', 3, 'achi_22', 'Battery Buyer', 'Battery Buyer', '1|2|3', '20000001&20000001|20300001&20000001|20300002', '50&100|1&200|1');

CREATE TABLE DailyLogin (ID INTEGER PRIMARY KEY NOT NULL, ItemID, ItemName, ItemNum);
INSERT INTO DailyLogin VALUES (1, 20000001, 'Coins', 20);
INSERT INTO DailyLogin VALUES (2, 20300002, 'Rabbit Joker', 1);
INSERT INTO DailyLogin VALUES (3, 20000001, 'Coins', 20);
INSERT INTO DailyLogin VALUES (4, 20000001, 'Coins', 40);
INSERT INTO DailyLogin VALUES (5, 20300001, 'Laser Gun', 1);
INSERT INTO DailyLogin VALUES (6, 20000001, 'Coins', 20);
INSERT INTO DailyLogin VALUES (7, 20500009, 'Moon Card Back', 1);

CREATE TABLE GameStrings (ID INTEGER PRIMARY KEY NOT NULL, Content);
INSERT INTO GameStrings VALUES (1, 'Welcome back, space explorer!');
INSERT INTO GameStrings VALUES (2, 'Every peak you clear brings you closer to the stars.');
INSERT INTO GameStrings VALUES (3, 'Come back tomorrow for another gift.');

CREATE TABLE ChristmasEvent (ID INTEGER PRIMARY KEY NOT NULL, ToolID, Planet, ResetToolNum, ResetCostCur, ResetCost, NeedToolNum, RewardType, RewardID, RewardNum);
INSERT INTO ChristmasEvent VALUES (1, 30000002, 10010000, 0, 20000001, 200, 2, 1, '20000001|20300001', '300|1');
INSERT INTO ChristmasEvent VALUES (2, 30000003, 10020000, 0, 20000001, 300, 2, 1, '20000001|20300002', '500|1');
INSERT INTO ChristmasEvent VALUES (3, 30000001, 0, 0, 20000001, 0, 0, 1, '20000001|20500010', '1000|1');

CREATE TABLE AdvertisingRule (ID INTEGER PRIMARY KEY NOT NULL, PlayAds, StageAdsTime, DayAdsTime, DayAds, StageAdsID, ContinuousAdsTime, SpacingTime);
INSERT INTO AdvertisingRule VALUES (1, 1, 1, 10, 1, 10010003, 2, 2);
INSERT INTO AdvertisingRule VALUES (2, 0, 0, 0, 0, 10010001, 0, 0);

CREATE TABLE AdvertisingUser (ID INTEGER PRIMARY KEY NOT NULL, Pay, StageCostGold, RuleID);
INSERT INTO AdvertisingUser VALUES (1, 0, 0, 1);
INSERT INTO AdvertisingUser VALUES (2, 1, 0, 2);

CREATE TABLE AddTimePsb (ID INTEGER PRIMARY KEY NOT NULL, AddTime, Possibility);
INSERT INTO AddTimePsb VALUES (1, 10, 50);
INSERT INTO AddTimePsb VALUES (2, 20, 30);
INSERT INTO AddTimePsb VALUES (3, 30, 20);

CREATE TABLE BottomPropTrigger (ID INTEGER PRIMARY KEY NOT NULL, UpCardCount, SubCardCount);
INSERT INTO BottomPropTrigger VALUES (10010001, 6, 10);
INSERT INTO BottomPropTrigger VALUES (10010002, 6, 10);
INSERT INTO BottomPropTrigger VALUES (10010003, 6, 10);
INSERT INTO BottomPropTrigger VALUES (10020001, 6, 10);
INSERT INTO BottomPropTrigger VALUES (10020002, 6, 10);
INSERT INTO BottomPropTrigger VALUES (10020003, 6, 10);
INSERT INTO BottomPropTrigger VALUES (10020004, 6, 10);
INSERT INTO BottomPropTrigger VALUES (10010004, 6, 10);
INSERT INTO BottomPropTrigger VALUES (10010005, 6, 10);
INSERT INTO BottomPropTrigger VALUES (10010006, 6, 10);
INSERT INTO BottomPropTrigger VALUES (10010007, 6, 10);
INSERT INTO BottomPropTrigger VALUES (10020005, 6, 10);
INSERT INTO BottomPropTrigger VALUES (10020006, 6, 10);
INSERT INTO BottomPropTrigger VALUES (10020007, 6, 10);
INSERT INTO BottomPropTrigger VALUES (10020008, 6, 10);
INSERT INTO BottomPropTrigger VALUES (10020009, 6, 10);
INSERT INTO BottomPropTrigger VALUES (10020010, 6, 10);

CREATE TABLE StreakBonus (ID INTEGER PRIMARY KEY NOT NULL, Weight, WeightTrigger, WeightCorrection, WeightMin, Streak, Correction, StreakLimited, StageTrigger, RewardType, RewardNum, RewardCorrection, RewardMin);
INSERT INTO StreakBonus VALUES (1, 50, 2, 10, 10, 5, 1, 8, 2, 1, 20, 5, 5);
INSERT INTO StreakBonus VALUES (2, 30, 2, 10, 10, 6, 1, 9, 2, 2, 1, 0, 1);
INSERT INTO StreakBonus VALUES (3, 20, 1, 5, 5, 7, 1, 10, 2, 3, 1, 0, 1);

CREATE TABLE FBCnctRwd (ID INTEGER PRIMARY KEY NOT NULL, RewardID, RewardNum);
INSERT INTO FBCnctRwd VALUES (1, '20000001|20300002', '500|1');

CREATE TABLE PlayerNameCost (ID INTEGER PRIMARY KEY NOT NULL, Cost, Interval, LimitThreshold);
INSERT INTO PlayerNameCost VALUES (1, 0, 100, 500);

CREATE TABLE Subscription (ID INTEGER PRIMARY KEY NOT NULL, AndroidCode, Price, SalePrice, SubscribeReward, UnlockRewardID, UnlockRewardNum, LiveCd);
INSERT INTO Subscription VALUES (1, 'tripeaks.subscription', '4.99', '2.99', 500, '20000001|20500008', '100|1', '0.5');
