/*
 * Tracks which chip sits on a board slot and works out the matches that chip forms. SetChip moves
 * a chip in, unlinks it from its old slot and from the chip being replaced, and mirrors the result
 * in BoardManager.main.boardData.chips. MatchAnaliz reads neighbouring slots through
 * BoardManager.main and builds one GameMain.Solution from a square test followed by four straight
 * scans. The square result and the line result share that one Solution object. Awake must have
 * cached slot before the indexer or MatchAnaliz runs.
 */
using UnityEngine;


/// <summary>
/// RequireComponent makes Unity add a Slot to this object, so the GetComponent call in Awake always
/// finds one.
/// </summary>
[RequireComponent(typeof(Slot))]
public class SlotForChip : MonoBehaviour
{
    //칩이 위치한 슬롯
    public Chip chip;
    /// <summary>
    /// Sibling Slot component, reassigned in Awake; its x and y are this cell's board coordinates
    /// and are used by every lookup below.
    /// </summary>
    public Slot slot;
    /// <summary>
    /// Returns the neighbour stored in slot.nearSlot for the given side, so the result is whatever
    /// that map holds.
    /// </summary>
    public Slot this[Side index]
    {
        get
        {
            return slot.nearSlot[index];
        }
    }
    void Awake()
    {
        slot = GetComponent<Slot>();
    }

    public Chip GetChip()
    {
        return chip;
    }
    /// <summary>
    /// Moves c into this slot. Example: a chip going from (2,3) to (2,4) leaves the old slot's chip
    /// field null, chips[2,3] = -1 and chips[2,4] = its id.
    /// </summary>
    public void SetChip(Chip c)
    {
        // A null chip leaves the slot unchanged; a slot is emptied by writing its chip field
        // directly, as is done below for the previous slot.
        if (c == null)
            return;

        // The chip being replaced loses its link to this slot but is not moved or destroyed; its
        // board cell is overwritten below.
        if (chip)
        {
            chip.parentSlot = null;
        }
        chip = c;

        if (chip)
        {
            // Only a chip that already has a transform parent is moved under this slot; a
            // root-level chip keeps its place in the hierarchy.
            if (chip.transform.parent)
                chip.transform.parent = transform;

            // When c was already this slot's chip, its parentSlot was cleared just above, so this
            // block is skipped and the cell is not reset to -1.
            if (chip.parentSlot)
            {
                chip.parentSlot.chip = null;
                BoardManager.main.boardData.chips[chip.parentSlot.slot.x, chip.parentSlot.slot.y] = -1;
            }
            chip.parentSlot = this;
            BoardManager.main.boardData.chips[slot.x, slot.y] = chip.id;

            // BringDown chips are stored in the board data as 2 rather than their id, overwriting
            // the value written just above.
            if (c.chipType == ChipType.BringDown)
            {
                BoardManager.main.boardData.chips[slot.x, slot.y] = 2;
            }
        }
    }

    /// <summary>
    /// Returns null when no match exists; cpuAI only adds the AI counters and does not change which
    /// matches are found.
    /// </summary>
    public GameMain.Solution MatchAnaliz(bool cpuAI = false)
    {
        // Any of these guards means no solution: no chip, a chip that is not matchable, an
        // IsMuteki chip, or a cell that cannot be crushed.
        if (!GetChip())
            return null;

        if (!GetChip().IsMatchable())
            return null;

        if (GetChip().IsMuteki)
            return null;

        int x = slot.x;
        int y = slot.y;
        int boardWidth = BoardManager.main.boardData.width;
        int boardHeight = BoardManager.main.boardData.height;

        Slot checkSlot;
        GameMain.Solution solution = null;

        int potentialBonus2Pair = 0;

        // Looks up the slot at this cell's own coordinates, so the square test compares neighbours
        // against this slot's own chip.
        checkSlot = BoardManager.main.GetSlot(x, y);
        if (!checkSlot.canBeCrush)
            return null;

        //Case 1 가로1 + 세로2
        //※  □■□    □■□
        //    □     ■■
        if (checkSlot && checkSlot.GetChip() && checkSlot.GetChip().IsMatchable())
        {
            // Reused across the four offsets; each pass overwrites all three entries before
            // reading them.
            Slot[] pairedSlots = new Slot[3];

            // For offset i, the offset cell and the two cells sharing a row or column with both it
            // and this slot are the other three corners of a rectangle. All three must hold a
            // crushable, matchable chip with this chip's id; the first failure breaks out and
            // leaves matchingPoint short.
            for (int i = 0; i < 4; i++)
            {
                //offset x좌표 결정
                int offsetX = x + GameMain.main.findBoxCombinationOffsetX[i];
                if (offsetX < 0 || offsetX >= boardWidth)
                    continue;

                //offset y좌표 결정
                int offsetY = y + GameMain.main.findBoxCombinationOffsetY[i];
                if (offsetY < 0 || offsetY >= boardHeight)
                    continue;

                //3개의 슬롯 얻기
                pairedSlots[0] = BoardManager.main.GetSlot(offsetX, offsetY);
                pairedSlots[1] = BoardManager.main.GetSlot(x, offsetY);
                pairedSlots[2] = BoardManager.main.GetSlot(offsetX, y);

                int matchingPoint = 0;
                // Reset per offset so each square adds only its own three chips' potential; this
                // chip's potential is not part of it.
                potentialBonus2Pair = 0;

                for (int j = 0; j < pairedSlots.Length; j++)
                {
                    if (!pairedSlots[j])
                        break;
                    if (!pairedSlots[j].canBeCrush)
                        break;
                    if (!pairedSlots[j].GetChip())
                        break;
                    if (!pairedSlots[j].GetChip().IsMatchable())
                        break;

                    if (pairedSlots[j].GetChip().id != checkSlot.GetChip().id)
                        break;

                    matchingPoint++;
                }

                if (matchingPoint == pairedSlots.Length)
                {
                    for (int j = 0; j < pairedSlots.Length; j++)
                    {
                        potentialBonus2Pair += pairedSlots[j].GetChip().GetPotential();
                    }

                    if (solution == null)
                        solution = new GameMain.Solution();

                    solution.x = this.slot.x;
                    solution.y = this.slot.y;
                    // A square sets count to 4, and a line match found below overwrites it.
                    // Several squares raise boxCombinationCount, while boxCombinationPos records
                    // which offsets matched.
                    solution.count = 4;
                    solution.color = chip.id;
                    solution.boxCombinationCount++;
                    solution.boxCombinationPos[i] = true;

                    solution.potential += potentialBonus2Pair;
                }

            }
        }

        //가로 수평선 만들기 & 세로 수직선 만들기
        int downCount = 0;
        // Each count holds the same-id cells in its own direction.
        // This cell is never included. Each scan stops at the first cell that is missing,
        // uncrushable, empty, of another id or unmatchable.
        int upCount = 0;
        int leftCount = 0;
        int rightCount = 0;

        // Each sum covers only the chips counted in that direction and is added later only if the
        // direction qualifies.
        int potentialRight = 0;
        int potentialLeft = 0;
        int potentialUp = 0;
        int potentialDown = 0;

        //오른쪽
        for (x = this.slot.x + 1; x < boardWidth; x++)
        {
            // x is reused as the scan cursor, so this and the later scans read this cell's
            // position from this.slot instead.
            checkSlot = BoardManager.main.GetSlot(x, this.slot.y);

            if (!checkSlot)
                break;

            if (!checkSlot.canBeCrush)
                break;

            if (!checkSlot.GetChip())
                break;

            // Unlike the square test, the id is compared before IsMatchable; either failure ends
            // the scan the same way.
            if (checkSlot.GetChip().id != chip.id)
                break;

            if (!checkSlot.GetChip().IsMatchable())
                break;

            potentialRight += checkSlot.GetChip().GetPotential();
            rightCount++;
        }

        //왼쪽
        for (x = this.slot.x - 1; x >= 0; x--)
        {
            checkSlot = BoardManager.main.GetSlot(x, this.slot.y);

            if (!checkSlot)
                break;

            if (!checkSlot.canBeCrush)
                break;

            if (!checkSlot.GetChip())
                break;

            if (checkSlot.GetChip().id != chip.id)
                break;

            if (!checkSlot.GetChip().IsMatchable())
                break;

            potentialLeft += checkSlot.GetChip().GetPotential();
            leftCount++;
        }

        //위쪽 -> 층으로 계산하면 됨......
        for (y = this.slot.y + 1; y < boardHeight; y++)
        {
            checkSlot = BoardManager.main.GetSlot(this.slot.x, y);

            if (!checkSlot)
                break;

            if (!checkSlot.canBeCrush)
                break;

            if (!checkSlot.GetChip())
                break;

            if (checkSlot.GetChip().id != chip.id)
                break;

            if (!checkSlot.GetChip().IsMatchable())
                break;

            potentialUp += checkSlot.GetChip().GetPotential();
            upCount++;
        }

        //아래쪽
        for (y = this.slot.y - 1; y >= 0; y--)
        {
            checkSlot = BoardManager.main.GetSlot(this.slot.x, y);

            if (!checkSlot)
                break;
            if (!checkSlot.canBeCrush)
                break;

            if (!checkSlot.GetChip())
                break;

            if (checkSlot.GetChip().id != chip.id)
                break;

            if (!checkSlot.GetChip().IsMatchable())
                break;

            potentialDown += checkSlot.GetChip().GetPotential();
            downCount++;
        }

        //조합계산
        if ((rightCount + leftCount >= 2) || (upCount + downCount >= 2))
        {
            // A line needs at least two same-id cells beside this one in a row or column, three in
            // total. A Solution made by the square test is reused, so its box fields and potential
            // stay alongside the line fields.
            if (solution == null)
                solution = new GameMain.Solution();

            solution.h = (rightCount + leftCount >= 2);
            solution.v = (upCount + downCount >= 2);
            solution.x = this.slot.x;
            solution.y = this.slot.y;
            // Example: left 1, right 2, up 1, down 0 gives h true, v false and count 1 + 3 = 4;
            // the single up cell is left out because its direction did not qualify.
            solution.count = 1 + (solution.v ? upCount + downCount : 0) + (solution.h ? rightCount + leftCount : 0);

            solution.color = chip.id;

            // Counts are stored for all four directions even when a direction did not qualify, so
            // readers must check h and v first.
            solution.posH = rightCount;
            solution.negH = leftCount;
            solution.posV = upCount;
            solution.negV = downCount;


            if (solution.v)
                solution.potential += potentialUp + potentialDown;
            if (solution.h)
                solution.potential += potentialRight + potentialLeft;


            // This chip's own potential is added once, on top of the qualifying directions.
            solution.potential += chip.GetPotential();

            // Per direction, four or more neighbours (five in a row) add to itemBlock51Count and
            // exactly three (four in a row) add to itemBlock41Count; both directions can add.
            if (rightCount + leftCount >= 4)
                solution.itemBlock51Count++;
            else if (rightCount + leftCount >= 3)
                solution.itemBlock41Count++;

            if (upCount + downCount >= 4)
                solution.itemBlock51Count++;
            else if (upCount + downCount >= 3)
                solution.itemBlock41Count++;

            // Both directions qualifying gives an L, T or cross shape. Example: right 2, left 0,
            // up 1, down 1 gives count 5 and itemBlock33Count 1.
            if (rightCount + leftCount >= 2 && upCount + downCount >= 2)
                solution.itemBlock33Count++;

            if (cpuAI)
            {
                //AI관련 플레그 설정
                if (solution.h)
                {
                    // Walks the whole matched row segment, this slot included; each cell adds to
                    // exactly one of aiBackStoneNullCount and aiBackStoneCount.
                    for (int i = this.slot.x - leftCount; i <= this.slot.x + rightCount; i++)
                    {
                        Slot currentSlot = BoardManager.main.GetSlot(i, this.slot.y);

                        //현재 BoardData의 RockCandy 존재 여부
                        if (!currentSlot.IsExistRockCandy())
                        {
                            //솔루션상에서 RockCandy와 접해 있지 않은 칩의 개수
                            ++solution.aiBackStoneNullCount;

                            if (BoardManager.main.boardData.rescueGinerManSize[i, this.slot.y] != 0)
                            {
                                ++solution.aiBackStoneIncludeRescueGingerManCount;
                            }
                        }
                        else
                        {
                            //솔루션상에서 RockCandy와 접해 있는 칩의 개수
                            ++solution.aiBackStoneCount;
                        }
                    }
                }
                // The column segment is walked the same way; when h also holds, this slot is
                // counted by both loops.
                if (solution.v)
                {
                    for (int i = this.slot.y - downCount; i <= this.slot.y + upCount; i++)
                    {
                        Slot currentSlot = BoardManager.main.GetSlot(this.slot.x, i);

                        //현재 BoardData의 RockCandy 존재 여부
                        if (!currentSlot.IsExistRockCandy())
                        {
                            //솔루션상에서 RockCandy와 접해 있지 않은 칩의 개수
                            ++solution.aiBackStoneNullCount;

                            if (BoardManager.main.boardData.rescueGinerManSize[this.slot.x, i] != 0)
                            {
                                ++solution.aiBackStoneIncludeRescueGingerManCount;
                            }
                        }
                        else
                        {
                            //솔루션상에서 RockCandy와 접해 있는 칩의 개수
                            ++solution.aiBackStoneCount;
                        }
                    }
                }
            }
        }

        // Stays null when neither the square test nor the line test matched.
        return solution;
    }
}
