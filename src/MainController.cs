/*
 * Runs a two-state cellular automaton on a grid of UI toggles: a live cell survives with two or
 * three live neighbours, and a dead cell comes alive with exactly three. Awake collects the
 * toggles and loads a starting pattern. FixedUpdate then advances one generation at a time while
 * the run flag is set. The button handlers start and stop the run, step forward or back, reset,
 * rescale the view and change speed. CellToggles is the live grid that every part reads and
 * writes, and historyList holds whole-grid snapshots that PreviousStep and BackToInit replay. The
 * rule method parses run-length pattern text and draws it centred on the grid.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class MainController : MonoBehaviour
{
    /// <summary>
    /// m is the row count and n the column count. The neighbour and placement indexes treat cell i
    /// as column i % n and row i / n, so they assume CellToggles follows that row-major order.
    /// </summary>
    private int m = 75;
    private int n = 50;
    private GameObject CellPanel;
    private Image[] Cells;
    public GameObject ImportPanel;
    /// <summary>
    /// Each fixed step adds deltaTime * speed to time, and a generation runs once time passes 1.
    /// </summary>
    private float speed = 4;
    private float time;

    private bool ifRun = false;
    /// <summary>
    /// Index 0 is the grid before the first generation, and each later entry is one computed
    /// generation, up to 10000 entries.
    /// </summary>
    private List<List<bool>> historyList = new List<List<bool>>();
    private List<Image> CellList = new List<Image>();
    private List<Toggle> CellToggles = new List<Toggle>();
    private List<Image> BornList = new List<Image>();

    /// <summary>
    /// Pattern texts for rule; ImportItem picks one by index 0 to 4, and Awake loads the one at
    /// index 4.
    /// </summary>
    private string[] classicArr = new string[] {
        "x = 4, y = 4, rule = B3/S232o$o$3bo$2b2o!",
        "x = 4, y = 2, rule = B3/S23b3o$3o!",
        "x = 3, y = 3, rule = B3/S23bo$2bo$3o!",
        "x = 3, y = 16, rule = B3/S23bo$obo3$3o$3o$bo3$bo$3o$3o3$obo$bo!",
        "x = 3, y = 5, rule = B3/S232o$b2o3$3o!"
    };

    private void Awake()
    {
        CellPanel = transform.Find("View/Panel").gameObject;
        Cells = transform.Find("View/Panel").GetComponentsInChildren<Image>();

        Debug.Log("len: " + Cells.Length);
        for (int i = 0; i < Cells.Length; i++)
        {
            // Images whose names contain "Slay" become the grid cells; every other Image under the
            // panel goes to BornList.
            if (Cells[i].name.IndexOf("Slay") > -1)
            {
                CellList.Add(Cells[i]);
            }
            else {
                BornList.Add(Cells[i]);
            }
        }
        for (int i = 0; i < CellList.Count; i++) {
            CellToggles.Add(CellList[i].GetComponent<Toggle>());
        }

        // This must come after the toggle list is filled, because rule writes toggles by index.
        rule(classicArr[4]);
    }


    private void FixedUpdate()
    {
        if (ifRun) {
            // For example, with a 0.02 s fixed step and speed 4, time gains 0.08 per step and
            // first exceeds 1 on the 13th step.
            time += Time.deltaTime *speed;
            if (time > 1)
            {
                CalculateResult();
                time = 0;
            }
        }
    }

    #region 生命游戏基本法则
    private void CalculateResult()
    {
        // All counts are taken before FundamentalRule changes any toggle, so each cell's next
        // state depends only on the previous generation.
        List<int> livesOfAroud = GetLivesOfAround();

        List<bool> nextRoundList = new List<bool>();
        for (int i = 0; i < CellList.Count; i++)
        {
            nextRoundList.Add(FundamentalRule(i, livesOfAroud[i]));
        }
        // Past 10000 snapshots, generations still change the toggles but are no longer recorded,
        // and currentStep stops growing.
        if (historyList.Count < 10000) {
            historyList.Add(nextRoundList);
            Debug.Log("add");
            currentStep++;
        }
        
    }

    
    List<int> GetLivesOfAround()
    {
        List<int> livesOfAroud = new List<int>();
        for (int i = 0; i < CellList.Count; i++)
        {
            int liveOfAroud = 0;
            foreach (var arround in GetCellIndexOfAround(i))
            {
                if (CellToggles[arround].isOn) {
                    liveOfAroud++;
                }
            }
            livesOfAroud.Add(liveOfAroud);
           
        }
        return livesOfAroud;
    }

    /// <summary>
    /// Returns neighbour indexes without wrapping: 3 for a corner, 5 for an edge and 8 inside. For
    /// example, i = 0 gives {1, 50, 51}, and the bottom row starts at n * (m - 1) = 3700.
    /// </summary>
    int[] GetCellIndexOfAround(int i)
    {
        // 第一行
        if (i < n)
        {
            // 左上角
            if (i == 0)
            {
                return new int[] { 1, n, n + 1 };
            }
            // 右上角
            else if (i == n - 1)
            {
                return new int[] { n - 2, 2 * n - 2, 2 * n - 1 };
            }
            // 中间
            return new int[] { i - 1, i + 1, n + i - 1, n + i, n + i + 1 };
           
        }
        // 第二行到倒数第二行
        else if (i >= n && i < n * (m - 1))
        {
            // 左竖线
            if (i % n == 0)
            {
                return new int[] { i - n, i - n + 1, i + 1, i + n, i + n + 1 };
            } // 右竖线
            else if (i % n == n - 1)
            {
                return new int[] { i - n, i - n - 1, i - 1, i - 1 + n, i + n };
            }
            // 中间
           return new int[] { i - n - 1, i - n, i - n + 1, i + 1, i + 1 + n, i + n, i + n - 1, i - 1 };
               
        }
        // 最后一行
        else
        {
            // 左下角
            if (i == n * (m - 1))
            {
                return new int[] { i - n, i - n + 1, i + 1 };
               
            }
            // 右下角
            else if (i == n * m - 1)
            {
                return new int[] { i - 1, i - 1 - n, i - n };
               
            }

            return new int[] { i - 1, i - 1 - n, i - n, i - n + 1, i + 1 };

        }
    }

    /// <summary>
    /// Writes the new state to the toggle and also returns it for the history snapshot.
    /// </summary>
    bool FundamentalRule(int i, int num)
    {
        if (CellToggles[i].isOn)
        {
            if (num <= 1 || num >= 4)
            {
                CellToggles[i].isOn = false;
                return false;
            }
            else {
                return true;
            }
        }
        else {
            if (num == 3)
            {
                CellToggles[i].isOn = true;
                return true;
            }
            return false;
        }
    }
    #endregion

    #region 按钮相关逻辑
    public void BeginRun() {
        // historyList[0] is the starting pattern that BackToInit restores. It is recorded only
        // once, so a resumed run does not seed history twice.
        if (historyList.Count == 0)
        {
            historyList.Add(getCurrentLives());
        }
        ifRun = true;
    }
    public void StopRun() {
        ifRun = false;
    }


    private int getPreviousTimes = 0;
    /// <summary>
    /// getPreviousTimes counts how far back the display has gone. After three generations
    /// currentStep is 3, and successive calls show entries 2, 1 and 0, then do nothing.
    /// </summary>
    public void PreviousStep() {
        if (currentStep - getPreviousTimes - 1 < 0) {
            return;
        }
        var pre = historyList[currentStep - getPreviousTimes - 1];
        getPreviousTimes++;
        for (int i = 0; i < pre.Count; i++)
        {
            CellToggles[i].isOn = pre[i];
        }

    }
    private int currentStep = 0;
    public void NextStep()
    {
        // Seeds history with the starting grid, so a single step can later be undone back to it.
        if (historyList.Count == 0)
        {
            historyList.Add(getCurrentLives());
        }
        CalculateResult();
    }

    public void BackToInit()
    {
        ifRun = false;
        // The starting snapshot is captured before StopAndClear empties historyList. Clearing the
        // outer list leaves this inner list intact, so it can still be restored.
        var init = historyList.Count > 0 ? historyList[0] : null;
        StopAndClear();
        if (init != null)
        {
            print("init!");
            for (int i = 0; i < init.Count; i++)
            {
                CellToggles[i].isOn = init[i];
            }
        }
        print("all: " + historyList.Count);
    }

    public void ClearAll()
    {
        ifRun = false;
        StopAndClear();
        for (int i = 0; i < CellToggles.Count; i++)
        {
            CellToggles[i].isOn = false;
        }

    }

    /// <summary>
    /// Resets the history and both step counters together, so PreviousStep indexes start over from
    /// the next recorded history.
    /// </summary>
    void StopAndClear()
    {
        historyList.Clear();
        currentStep = 0;
        getPreviousTimes = 0;

    }

    List<bool> getCurrentLives() {
        List<bool> life = new List<bool>();
        for (int i = 0; i < CellList.Count; i++)
        {
            life.Add(CellToggles[i].isOn);
        }
        return life;
    }
    public void IncreasePanel() {
        CellPanel.transform.localScale = new Vector3(5, 5, 1);
    }
    public void MiddlePanel() {
        CellPanel.transform.localScale = new Vector3(2, 2, 1);
    }
    public void DecreasePanel() {
        CellPanel.transform.localScale = new Vector3(1, 1, 1);
    }

    public Text SpeedText;
    public void SpeedUp() { 
        // The label text doubles as the current speed, so it must hold an integer. Speed moves 1
        // to 4 to 20 and stays put at 20.
        switch (Convert.ToInt32(SpeedText.text)) { 
            case 1:
                SpeedText.text = "4";
                speed = 4;
                break;
            case 4:
                SpeedText.text = "20";
                speed = 20;
                break;
        }
    }
    public void SpeedDown()
    {
        // Mirrors SpeedUp: 20 goes to 4, 4 goes to 1, and 1 stays.
        switch (Convert.ToInt32(SpeedText.text))
        {
            case 4:
                SpeedText.text = "1";
                speed = 1;
                break;
            case 20:
                SpeedText.text = "4";
                speed = 4;
                break;
        }
    }

    public void ShowImportPanel() { 
        ImportPanel.SetActive(true);
    }

    public void ImportItem(int i) {
       
            rule(classicArr[i]);
    }

    public void QuitGame()
    {
        Application.Quit();
    }
    #endregion

    #region 处理规则
    List<List<bool>> rowBoolList = new List<List<bool>>();
    /// <summary>
    /// Parses a run-length pattern and centres it on the grid. Only the header text "B3/S23" is
    /// located; rule_end lands on its final '3', so the body starts right after it.
    /// </summary>
    public void rule(string str)
    {
        // 第一行初始化
        int x_s = str.IndexOf("=");
        int y_s = str.IndexOf("=", x_s + 1);
        int rule_s = str.IndexOf("=", y_s + 1);
        int divide1 = str.IndexOf(",");
        int divide2 = str.IndexOf(",", divide1 + 1);
        // The x and y values come from the text between each '=' and the following comma. For
        // example, "x = 3, y = 5," yields " 3" and " 5", and their spaces are stripped before
        // conversion.
        int rule_end = str.IndexOf("B3/S23") + 5;

        print(x_s + ", " + y_s + ", " + rule_s + ", " + divide1 + ", " + divide2 + ", ");
        print(str.Substring(x_s + 1, divide1 - x_s -1));
        print(str.Substring(y_s + 1, divide2 - y_s - 1));
        int rule_x = Convert.ToInt32(str.Substring(x_s + 1, divide1 - x_s - 1).Replace(" ", "").Replace("\n", ""));
        int rule_y = Convert.ToInt32(str.Substring(y_s + 1, divide2 - y_s - 1).Replace(" ", "").Replace("\n", ""));

        // The "\\n" removed here is a backslash followed by n in the text, not a newline
        // character.
        string subStr = str.Substring(rule_end + 1).Replace(" ", "").Replace("\\n", "");
        // Drops the final terminator character and splits the body into row groups at each '$'.
        var strArr = subStr.Substring(0, subStr.Length - 1).Split('$');


        List<List<bool>> resultBoolList = new List<List<bool>>();
        for (int i = 0; i < strArr.Length; i++)
        {
            var list = ResolveOneRow(strArr[i]);
            // ResolveOneRow returns the shared rowBoolList, which its next call clears, so its
            // rows are copied out here first.
            for (int k = 0; k < list.Count; k++)
            {
                resultBoolList.Add(list[k]);
            }           
        }
        // Parsing finishes before the grid is cleared, and the clear also stops any run and
        // empties the history.
        ClearAll();

        // Integer division centres the pattern. For example, a 3 by 5 pattern starts at column (50
        // - 3) / 2 = 23 and row (75 - 5) / 2 = 35.
        int initX = (n - rule_x) / 2;
        int initY = (m - rule_y) / 2;
        print("initX: " + initX + "initY: " + initY);
        for (int i = initY; i < initY + rule_y; i++)
        {
            // This condition governs the whole inner loop, so rows beyond those parsed stay as
            // ClearAll left them.
            if(resultBoolList.Count > i - initY)

            for (int j = initX; j < initX + rule_x; j++)
            {
                    // Empty rows, and columns past a row's parsed length, are set dead.
                    if (resultBoolList[i - initY].Count == 0 || resultBoolList[i - initY].Count <= j - initX)
                    {
                        CellToggles[j + n * i].isOn = false;
                    }
                    else {
                        if (resultBoolList[i - initY][j - initX])
                        {
                            print("showTrue:" + (j + n * i));
                            print(j + ", " + i);
                            print(n * i);
                            CellToggles[j + n * i].isOn = true;
                        }
                        else
                        {
                            CellToggles[j + n * i].isOn = false;
                        }
                    }
            }
        }

    }

    /// <summary>
    /// Turns one '$'-separated group into one or more rows. For example, "b2o3" gives [[dead, live,
    /// live], [], []], because the trailing 3 ends the row and adds two empty rows.
    /// </summary>
    List<List<bool>> ResolveOneRow(string s)
    {
        rowBoolList.Clear();
        rowBoolList.Add(new List<bool>());

        int o_num_flag = s.IndexOf("o");
        int b_num_flag = s.IndexOf("b");
        // The group starts with a live run when it has no 'b' or its first 'b' comes after its
        // first 'o'. A bare 'o' at the start counts as one cell.
        if (b_num_flag == -1 || b_num_flag > o_num_flag)
        {

            int o_num = o_num_flag == 0 ? 1 : Convert.ToInt32(s.Substring(0, o_num_flag));

            for (int i = 0; i < o_num; i++)
            {
                rowBoolList[rowBoolList.Count - 1].Add(true);
            }
            if (s.Length > o_num_flag + 1)
            {
                Resolve_b_o_structure(s.Substring(o_num_flag + 1));
            }
        }
        else
        {
            Resolve_b_o_structure(s);
        }

        return rowBoolList;
    }

    /// <summary>
    /// Consumes one dead run and the live run after it, then recurses on the rest of the string. A
    /// leftover bare number k adds k - 1 empty rows, because the '$' split already ends one row.
    /// </summary>
    void Resolve_b_o_structure(string str)
    {
        Debug.Log("处理：" + str);
        int b_num_flag = str.IndexOf("b");
        if (b_num_flag == -1)
        {
            var space = Convert.ToInt32(str);
            for (int i = 0; i < space - 1; i++)
            {
                rowBoolList.Add(new List<bool>());
            }
            return;
        }
        var o_num_flag = str.IndexOf("o");
        var b_num = b_num_flag > 0 ? Convert.ToInt32(str.Substring(0, b_num_flag)) : 1;
        // The live count is the number between 'b' and 'o', or 1 when they are adjacent. For
        // example, "b2o" gives one dead cell and two live cells.
        var o_num = o_num_flag > b_num_flag + 1 ? Convert.ToInt32(str.Substring(b_num_flag + 1, o_num_flag - b_num_flag - 1)) : 1;
        // A dead run that ends the row has no 'o' after it: it adds no live cells, and a row count
        // after its 'b' is read next.
        if (o_num_flag == -1)
        {
            o_num = 0;
            o_num_flag = b_num_flag;
        }

        for (int i = 0; i < b_num; i++)
        {
            rowBoolList[rowBoolList.Count - 1].Add(false);
        }
        for (int i = 0; i < o_num; i++)
        {
            rowBoolList[rowBoolList.Count - 1].Add(true);
        }
        if (str.Length > o_num_flag + 1)
        {
            Resolve_b_o_structure(str.Substring(o_num_flag + 1));
        }
    }
    #endregion

}
