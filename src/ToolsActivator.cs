/*
 * Shows tools chosen by a number: each decimal digit enables one child tool. The first child's own
 * children are moved up to be direct children. An offset shifts which tools the digits point to,
 * and a second offset picks one variant inside every tool. ActivateTools works once per SetReady
 * call.
 */
using game;
using Spine.Unity;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class ToolsActivator : MonoBehaviour
{
    private bool isReadyToActivateTools = true;
    private GameObject[] tools;
    private int offset;
    private void Awake()
    {
        Transform tr = transform;
        // The tools array is filled before the reparenting below, so the moved children are not in
        // it.
        tools = new GameObject[tr.childCount];
        
        for( int i = 0; i < tools.Length; ++ i )
            tools[i] = tr.GetChild(i).gameObject;

        if (tr.childCount > 0)
        {
            // The loop runs backwards because each SetParent removes a child and would shift the
            // forward indices.
            for (int i = (tools[0].transform.childCount - 1); i >= 0 ; i--)
                tools[0].transform.GetChild(i).SetParent(tr);
        }
        
        GetComponent<Animator>().enabled = true;
        
        // Обновление аниматора, чтобы можно было подготовить
        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    public void SetReady()
    {
        isReadyToActivateTools = true;
    }

    public void ActivateTools( int index )
    {
        if (!isReadyToActivateTools) return;
        isReadyToActivateTools = false;
        
        // Tool 0 is never hidden here.
        for( int i = 1; i < tools.Length; ++ i )
            tools[i].SetActive(false);

        if (index != 0)
        {
            non();
            // With offset 0, index 23 enables tools[3] and then tools[2]; a 0 digit, as in 10,
            // enables tools[offset].
            while (index > 0)
            {
                tools[(index % 10) + offset].SetActive(true);
                index /= 10;
            }
        }
    }

    public void setOffset(int _offset)
    {
        offset = _offset;
    }

    public void setSecondOffset(int _offset)
    {
        foreach (var tool in tools)
        {
            int cnt = tool.transform.childCount;
            // A tool with fewer children than the offset shows its last child instead; a tool with
            // no children is left unchanged.
            int id = Mathf.Min(tool.transform.childCount - 1, _offset);
            for( int i = 0; i < cnt; ++ i )
                tool.transform.GetChild(i).gameObject.SetActive(i==id); // добавил чтоб из общей кучи инструментов выбирать какой нужно

        }
    }

    void non(){}
}
