/*
 * Shows one upgrade of a general science branch as a button with three looks chosen by SetColor: 0
 * is grey and locked, 1 is opened with a gold icon, and 2 is ready. Branch and Index place the
 * card. ScienceController's progress for the branch decides whether an inactive card is the next
 * one. Active comes from SetActive; selected is set by Press and cleared by Reset.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeCard : MonoBehaviour 
{
	public Image BackImage;
	
	ButtonState states;
	
	int index;
	int branch;
	bool selected;
	int ID;
	
	public bool Active;
	
	public int UpgradeIconID;
	
	public Image Icon;
	public Image Lock;
	
	bool Loaded;
	
	public GeneralUpgrade CurrentUpgrade;
	private int number;
	/// <summary>
	/// Grey icons are drawn at 30% alpha.
	/// </summary>
	private Color GreyColor=new Color(1,1,1,0.3f);
	private Color LightGreyColor=new Color(1,1,1,0.9f);
	
	public int Branch
	{
		get
		{
			return branch;
		}
		set
		{
			branch=value;
		}
	}
	
	public int Index
	{
		get
		{
			return index;
		}
		set
		{
			index=value;
		}
	}
	
	void Awake()
	{
		Active=false;
	}
	

	void Update () 
	{
	
	}
	
	void OnEnable()
	{
		UpdateInfo();
	}
	
	public void SetData(int branch, int index)
	{
		Index=index;
		Branch=branch;
		
		UpdateInfo ();
		
		Loaded=true;
	}
	
	/// <summary>
	/// An inactive card is shown as ready only when it is next in its branch, meaning its index
	/// equals the branch progress. The log reads CurrentUpgrade.ID, so CurrentUpgrade must be set
	/// before a press.
	/// </summary>
	public void Press()
    {
		if(BackImage!=null)
		{
			if (Active==false)
			{
				
				if(index==ScienceController.Instance.GetBranchProgress(Branch))
				{
					SetColor(2);
				}
			}
			
			Debug.Log ("Science ID"+CurrentUpgrade.ID);
			
			selected=true;
		}
    }
	
	public void ApplyGlow(Image glow)
	{
		glow.transform.SetParent(BackImage.transform);
		glow.transform.localPosition=new Vector3(-4,0,0);
		glow.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Acts only after a Press. Active cards return to the opened look, the next card in the branch
	/// to ready, and all others to grey.
	/// </summary>
	public void Reset()
	{
		if(selected)
		{
		if(BackImage!=null)
		{
			if(Active==true)
			{
			SetColor(1);
			}
			else
			{
			int num=ScienceController.Instance.GetBranchProgress(branch);
			
				if(Index==ScienceController.Instance.GetBranchProgress(branch))
				{
				SetNext();
				}
				else
				{
				SetColor(0);
				}
		
			}
			
			selected=false;
		}
		}
	}
	
	/// <summary>
	/// An active card that is currently selected keeps the ready look; an inactive card always
	/// turns grey.
	/// </summary>
	public void SetActive(bool state)
	{
		Active=state;
		if(state==false)
		{
			SetColor(0);
		}
		else
		{
			if(selected==true)
			{
			SetColor(2);
			}
			else
			{
			SetColor(1);
			}
		}
	}
	
	public void SetNext()
	{
		SetColor(2);
	}
	
	/// <summary>
	/// Values other than 0, 1 and 2 change nothing. The lock icon is shown only for 0.
	/// </summary>
	private void SetColor(int number)
	{
		if(number==0)
		{
		BackImage.sprite=ScienceGeneral.Instance.ButtonGrey;
		Icon.color=GreyColor;
		Icon.material=null;
		Lock.gameObject.SetActive(true);
		Lock.transform.localPosition=new Vector2(-5,0);
		}
		else
		if(number==1)
		{
		BackImage.sprite=ScienceGeneral.Instance.ButtonOpen;
		Icon.color=Color.white;
		
		Icon.material=Storage.Instance.UIGoldMat;
		
		Lock.gameObject.SetActive(false);
		}
		else
		if(number==2)
		{
		BackImage.sprite=ScienceGeneral.Instance.ButtonReady;
		Icon.color=Color.white;
		Icon.material=null;
		Lock.gameObject.SetActive(false);
		}
	}
	
	public void SetType(int i)
	{
		if(i==0)
		{
			number=0;
		}
		else
		if(i==1)
		{
			number=1;
		}
	}
	
	public void UpdateInfo()
	{
	}

}
