/*
 * Fills one leaderboard row with rank, name and score, and colours it by whether it is the
 * player's own row or a top-three rank.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemLeaderboard : MonoBehaviour
{
    [SerializeField]
    internal Text _txtRank;
    [SerializeField]
    internal Text _txtName;
    [SerializeField]
    internal Text _txtScore;

    public int rankItem;
    public string nameItem;
    public string scoreItem;

    private Color32 _1color = new Color32(255,221,0,255);
    private Color32 _2color = new Color32(254,169,228,255);
    private Color32 _3color = new Color32(143,251,255,255);
    private Color32 _mecolor = new Color32(255,249,163,255);
    private Color32 _defaultcolor = new Color32(255,131,5,255);

    internal void SetIndex(int index)
    {
    }
    internal void SetData(int idRank, string _name, string _score, bool isMe)
    {
        // Names over 15 characters are treated as StringCipher output: they are decrypted, then
        // the first 7 characters are dropped.
        if (_name.Length > 15)
        {
            _name = StringCipher.Decrypt(_name).Substring(7);
        }
        _txtName.text = _name;
        _txtScore.text = _score;
        _txtRank.text = idRank.ToString();
        rankItem = idRank;
        nameItem = _name;
        scoreItem = _score;
        // The player's own row takes _mecolor on all three texts regardless of rank; otherwise
        // ranks 1 to 3 get their own colour, any other rank such as 4 gets _defaultcolor, and name
        // and score copy the rank colour.
        if (isMe)
        {
            isMe = true;
            _txtRank.color = _mecolor;
            _txtName.color = _mecolor;
            _txtScore.color = _mecolor;
        }
        else
        {
            if(idRank == 1){
                _txtRank.color = _1color;
            }else if(idRank==2){
                _txtRank.color = _2color;
            }else if(idRank == 3){
                _txtRank.color = _3color;
            }else{
                _txtRank.color = _defaultcolor;
            }
            _txtName.color = _txtRank.color;
            _txtScore.color = _txtRank.color;
        }
    }
}
