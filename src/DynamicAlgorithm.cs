/*
 * Deals card values 0–51 from a shuffled deck: numArray holds the order, head is the next read
 * position and stateArray marks values not yet dealt. When the deck runs out, Reset reshuffles all
 * 52, and SetNumber puts returned cards back ahead of head before reshuffling the rest. GetCard
 * can instead pick a value next in rank to one already held, or hand off to AddCardAlgorithm,
 * which SetAddCard must build first. Hands are AlgorithmArray objects taken from and given back to
 * a shared pool.
 */
using UnityEngine;

/// <summary>
/// 动态算法
/// </summary>
public class DynamicAlgorithm
{
    /// <summary>
    /// Row r lists the four values with value % 13 == r, one per suit block, so a rank plus a
    /// column index gives a concrete card.
    /// </summary>
    private int[][] originArray;
    private bool[] stateArray;
    private int[] numArray;
    private int usableCardLength;

    /// <summary>
    /// 数组池
    /// </summary>
    private ArrayPool<AlgorithmArray> pool;

    /// <summary>
    /// list头下标
    /// </summary>
    private int head;

    private AddCardAlgorithm _addCardAlgorithm;

    public DynamicAlgorithm()
    {

        // The pool is the process-wide ArrayPool singleton, so the reset-on-return action set here
        // applies to every array given back through it.
        pool = ArrayPool<AlgorithmArray>.Instance;
        pool.SetBackAction(
            (array) =>
            {
                array.Reset();
            });

        stateArray = new bool[52];
        numArray = new int[52];
        usableCardLength = 52;

        originArray = new int[][]
        {
            new int[]{0,13,26,39,},
            new int[]{1,14,27,40,},
            new int[]{2,15,28,41,},
            new int[]{3,16,29,42,},
            new int[]{4,17,30,43,},
            new int[]{5,18,31,44,},
            new int[]{6,19,32,45,},
            new int[]{7,20,33,46,},
            new int[]{8,21,34,47,},
            new int[]{9,22,35,48,},
            new int[]{10,23,36,49,},
            new int[]{11,24,37,50,},
            new int[]{12,25,38,51,},
        };
        Reset();
    }

    /// <summary>
    /// 重置一个用来随机数组
    /// </summary>
    public void Reset()
    {
        usableCardLength = 52;
        for (int i = 0; i < 52; i++)
        {
            stateArray[i] = true;
            numArray[i] = i;
        }
        head = 0;
        SwapArray();
    }

    /// <summary>
    /// 每次取完牌重置一次顺序
    /// </summary>
    private void SwapArray()
    {
        int tmpTotal = 52;
        // Moves the unread tail numArray[head..51] to the front and shuffles only those entries,
        // so dealt positions are not mixed back in. Example: head 10 moves 42 entries to 0..41 and
        // shuffles them.
        if (0 != head)
        {
            tmpTotal -= head;
            for (int i = 0; i < tmpTotal; i++)
            {
                numArray[i] = numArray[head + i];
            }
        }
        for (int i = tmpTotal - 1; i > 0; i--)
        {
            // Random.Range with int arguments excludes its upper bound, so i + 1 lets i keep its
            // place (Fisher–Yates).
            Framework.Tools.Utility.SwapNumber(ref numArray[i], ref numArray[Random.Range(0, i + 1)]);
        }
        head = 0;
    }

    /// <summary>
    /// 取值
    /// </summary>
    /// <returns></returns>
    private int GetNumber()
    {
        // Skips values already taken elsewhere, such as by the dynamic pick in GetCard, which
        // clears stateArray without moving head.
        while (head < usableCardLength)
        {
            if (stateArray[numArray[head]])
            {
                break;
            }
            head++;
        }
        // Once no available value remains, the whole deck is restored and reshuffled, including
        // values still held in hands, and the read is retried.
        if (head == usableCardLength)
        {
            Reset();
            return GetNumber();
        }
        int tmpReturn = numArray[head++];
        stateArray[tmpReturn] = false;
        return tmpReturn;
    }

    /// <summary>
    /// 回填牌组
    /// </summary>
    private void SetNumber(AlgorithmArray InArray)
    {
        int tmpLength = InArray.Count;
        // Returned cards are written into the dealt positions just behind head, so this only
        // happens when at least that many have been dealt; otherwise nothing is returned. Example:
        // head 20 and three cards go to 19, 18 and 17, head becomes 17, and the 35 entries from
        // there are compacted and shuffled.
        if (tmpLength <= head)
        {
            for (int i = 0; i < tmpLength; i++)
            {
                head--;
                numArray[head] = InArray[i];
                stateArray[InArray[i]] = true;
            }
            SwapArray();
        }
    }

    #region Out

    /// <summary>
    /// 获取牌
    /// </summary>
    /// <returns></returns>
    public int GetCard(bool InIsDynamicOn, AlgorithmArray InCards = null, bool InIsAddCard = false)
    {
        int tmpReturnCard = -1;
        // InIsAddCard needs SetAddCard to have run first, and dynamic mode needs a non-null
        // InCards because its Count is read.
        if (InIsAddCard)
        {
            tmpReturnCard = _addCardAlgorithm.GetCard(InCards);
        }
        else
        {
            if (InIsDynamicOn)//动态
            {
                int tmpOpenLength = InCards.Count;
                if (0 < tmpOpenLength)
                {
                    // A neighbour pick is tried with chance n/(n+2) for n held cards, for example
                    // 4/6 with four cards, so larger hands get more neighbour cards.
                    int tmpRandom = Random.Range(0, tmpOpenLength + 2);
                    if (tmpRandom < tmpOpenLength)//有机会随机
                    {
                        int tmpRandomIndex = Random.Range(0, tmpOpenLength);
                        tmpRandomIndex = InCards[tmpRandomIndex] % 13;
                        tmpRandomIndex += 0 == Random.Range(0, 2) ? 1 : -1;
                        // The rank moves one step up or down and wraps between 12 and 0. Example:
                        // card 25 has rank 12, +1 gives 13, which wraps to 0, and suit column 2
                        // yields originArray[0][2] = 26.
                        tmpRandomIndex = tmpRandomIndex < 0 ? 12 : (tmpRandomIndex > 12 ? 0 : tmpRandomIndex);
                        int tmpSuit = Random.Range(0, 4);
                        tmpReturnCard = originArray[tmpRandomIndex][tmpSuit];
                        if (stateArray[tmpReturnCard])
                        {
                            stateArray[tmpReturnCard] = false;
                        }
                        else
                        {
                            // A neighbour that was already dealt is not reused; -1 makes the code
                            // below fall back to the next shuffled value.
                            tmpReturnCard = -1;
                        }
                    }
                }
            }
        }
        if (-1 == tmpReturnCard)
        {
            tmpReturnCard = GetNumber();
        }
        return tmpReturnCard;
    }

    /// <summary>
    /// 获取随机牌组
    /// </summary>
    public AlgorithmArray GetCards(int InCount)
    {
        // The returned array comes from the pool; handing it to Back resets it for reuse.
        AlgorithmArray tmpArray = pool.Get();
        for (int i = 0; i < InCount; i++)
        {
            tmpArray.Add(GetNumber());
        }
        return tmpArray;
    }

    public AlgorithmArray SwapCards(AlgorithmArray InCards)
    {
        // Puts the hand's cards back into the deck, then deals a new pooled array of the same
        // size. InCards itself is not given back to the pool.
        SetNumber(InCards);
        return GetCards(InCards.Count);
    }

    public AlgorithmArray GetEmptyArray()
    {
        return pool.Get();
    }

    public void Back(AlgorithmArray InAlgorithm)
    {
        pool.Back(InAlgorithm);
    }

    #endregion

    #region 多增牌算法

    /// <summary>
    /// 额外发包里的牌
    /// </summary>
    public void SetAddCard(int InLeftCardCount, int InAddCardCount)
    {
        // Builds a fresh extra-deal plan on every call, sharing originArray with it rather than
        // copying it.
        _addCardAlgorithm = new AddCardAlgorithm(InLeftCardCount, InAddCardCount, ref originArray);
    }

    /// <summary>
    /// 额外牌组合
    /// </summary>
    private class AddCardAlgorithm
    {
        /// <summary>
        /// 逻辑值 - 花色
        /// </summary>
        private int[][] usableCardArray;

        /// <summary>
        /// 选用对象
        /// </summary>
        private int[] addCardArray;

        /// <summary>
        /// addCardArray的下标
        /// </summary>
        private int addCardIndex;

        private bool[] stateArray;
        private int[] numArray;

        private int head;

        /// <summary>
        /// Uses its own fully shuffled deck and availability flags, separate from the outer deck.
        /// The number of forced neighbour draws among InAddCardCount depends on InLeftCardCount: 5
        /// gives 3, 4 gives 2 or 3 at random, 3 gives 2, 1 or 2 gives 1, and anything else gives 3.
        /// </summary>
        public AddCardAlgorithm(int InLeftCardCount, int InAddCardCount, ref int[][] RefUsableCardArray)
        {
            usableCardArray = RefUsableCardArray;

            stateArray = new bool[52];
            numArray = new int[52];
            for (int i = 0; i < 52; i++)
            {
                stateArray[i] = true;
                numArray[i] = i;
            }
            for (int i = 51; i > 0; i--)
            {
                Framework.Tools.Utility.SwapNumber(ref numArray[i], ref numArray[UnityEngine.Random.Range(0, i + 1)]);
            }

            switch (InLeftCardCount)
            {
                case 5:
                    addCardArray = GetCardIndex(3, InAddCardCount);
                    break;
                case 4:
                    addCardArray = GetCardIndex(Random.Range(0, 2) == 0 ? 2 : 3, InAddCardCount);
                    break;
                case 3:
                    addCardArray = GetCardIndex(2, InAddCardCount);
                    break;
                case 1:
                case 2:
                    addCardArray = GetCardIndex(1, InAddCardCount);
                    break;
                default:
                    addCardArray = GetCardIndex(3, InAddCardCount);
                    break;
            }
            head = 0;
            addCardIndex = 0;
        }

        /// <summary>
        /// 获取牌的下标
        /// </summary>
        /// <param name="InNeedCount"></param>
        /// <param name="InTotalCount"></param>
        /// <returns></returns>
        private int[] GetCardIndex(int InNeedCount, int InTotalCount)
        {
            // Marks InNeedCount distinct positions out of InTotalCount with 1 by a partial
            // Fisher–Yates: each pick takes a random live slot and refills it with the last live
            // one. Example: with 5 slots, picking 1 marks position 1 and moves 4 into slot 1;
            // picking slot 1 again from the remaining four then marks position 4.
            int[] tmpOrder = new int[InTotalCount];             //原下标的顺序
            int[] tmpReturn = new int[InTotalCount];            //返回结果
            for (int i = 0; i < InTotalCount; i++)
            {
                tmpOrder[i] = i;
            }
            int tmpLength = InTotalCount;
            for (int i = 0; i < InNeedCount; i++)
            {
                int tmpP = UnityEngine.Random.Range(0, tmpLength);
                tmpLength--;

                tmpReturn[tmpOrder[tmpP]] = 1;

                if (tmpP != tmpLength)
                {
                    tmpOrder[tmpP] = tmpOrder[tmpLength];
                }
            }
            return tmpReturn;
        }

        public int GetCard(AlgorithmArray InAlgorithmArray)
        {
            // Every held card is marked unavailable first and the marks persist across calls, so
            // an extra card never repeats one dealt here or held at any earlier call.
            int tmpLength = InAlgorithmArray.Count;
            for (int i = 0; i < tmpLength; i++)
            {
                stateArray[InAlgorithmArray[i]] = false;
            }

            int tmpReturn;
            // A plan entry of 0 takes the next available value from this class's shuffle; an entry
            // of 1 forces a neighbour of a held card.
            if (0 == addCardArray[addCardIndex])//随机
            {
                while (head < 52)
                {
                    if (stateArray[numArray[head]])
                    {
                        break;
                    }
                    head++;
                }
                tmpReturn = numArray[head];
                stateArray[tmpReturn] = false;
                head++;
            }
            else//一定要在底下发牌中取一张额外发进去
            {
                int tmpRandomCardIndex = InAlgorithmArray[UnityEngine.Random.Range(0, tmpLength)] % 13;
                tmpReturn = -1;
                for (int i = 0; i < 4; i++)
                {
                    // Up to four random ±1 steps accumulate, so the tried rank can drift up to
                    // four away from the held card, each with a random suit.
                    tmpRandomCardIndex += 0 == UnityEngine.Random.Range(0, 2) ? -1 : 1;
                    tmpRandomCardIndex = tmpRandomCardIndex > 12 ? 0 : (tmpRandomCardIndex < 0 ? 12 : tmpRandomCardIndex);
                    int tmpNode = usableCardArray[tmpRandomCardIndex][UnityEngine.Random.Range(0, 4)];
                    if (stateArray[tmpNode])
                    {
                        stateArray[tmpNode] = false;
                        tmpReturn = tmpNode;
                        break;
                    }
                }
                if (tmpReturn == -1)
                {
                    //已经找不到合适的位置则随机额外一张
                    for (int i = 0; i < 8; i++)
                    {
                        // A fixed sweep follows: four steps down with suit columns 0–3, then four
                        // steps up. Example: starting at rank 5 it tries 4, 3, 2, 1 and then 2, 3,
                        // 4, 5.
                        tmpRandomCardIndex += i / 4 == 0 ? -1 : 1;
                        tmpRandomCardIndex = tmpRandomCardIndex > 12 ? 0 : (tmpRandomCardIndex < 0 ? 12 : tmpRandomCardIndex);
                        int tmpNode = usableCardArray[tmpRandomCardIndex][i % 4];
                        if (stateArray[tmpNode])
                        {
                            stateArray[tmpNode] = false;
                            tmpReturn = tmpNode;
                            break;
                        }
                    }
                }
                if (tmpReturn == -1)
                {
                    // Last resort: the next available value from the shuffled order.
                    while (!stateArray[numArray[head]])
                    {
                        head++;
                    }
                    tmpReturn = numArray[head];
                    stateArray[tmpReturn] = false;
                    head++;
                }
            }
            addCardIndex++;
            return tmpReturn;
        }
    }

    #endregion
}
