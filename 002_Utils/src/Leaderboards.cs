/*
 * Downloads two online score tables, one daily and one global, parses their JSON into the nested
 * Entry types and writes the top rows into UI Text slots. Download starts both requests through
 * the shared Downloader. FillDaily and FillGlobal reset every slot to dashes and then, on success,
 * keep the entry list and show one "rank. name - score" line per slot. Upload sends a result to a
 * table only after that table's list has arrived, then downloads both tables again. Show,
 * ShowDaily and ShowGlobal switch which scroll view is visible and turn the matching tab label
 * green.
 */
using Newtonsoft.Json;
using Plugins.Downloader;
using Plugins.Downloader.DataSources;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine.UI;

public class Leaderboards : MonoBehaviour
{
	public class Entry
	{
		public string name;

		public string score;

		public string seconds;

		public string text;

		public string date;

		/// <summary>
		/// Convert.ToInt32 returns 0 for a null score and throws on text that is not a number;
		/// Upload reads this through its Any check.
		/// </summary>
		public int Score
		{
			get
			{
				return Convert.ToInt32(score);
			}
		}
	}

	public class Leaderboard
	{
		public List<Leaderboards.Entry> entry;
	}

	public class Dreamlo
	{
		public Leaderboards.Leaderboard leaderboard;
	}

	public class RootObject
	{
		public Leaderboards.Dreamlo dreamlo;
	}

	/// <summary>
	/// Same chain as RootObject but holding one entry object instead of a list; it is parsed only
	/// when the list form fails.
	/// </summary>
	public class LeaderboardSolo
	{
		public Leaderboards.Entry entry;
	}

	public class DreamloSolo
	{
		public Leaderboards.LeaderboardSolo leaderboard;
	}

	public class RootObjectSolo
	{
		public Leaderboards.DreamloSolo dreamlo;
	}

	/// <summary>
	/// Tries the list shape first, then the single-entry shape wrapped into a one-item list. Parse
	/// errors, including a null part inside the single-entry path, are caught and discarded. For
	/// example, JSON whose entry is one object makes the list parse throw, so the second attempt
	/// builds a list of one.
	/// </summary>
	private class LeaderboardsDeserializator : IDeserializator<Leaderboards.RootObject>
	{
		public Leaderboards.RootObject Deserialize(string textData, byte[] data)
		{
			Leaderboards.RootObject rootObject = null;
			try
			{
				rootObject = JsonConvert.DeserializeObject<Leaderboards.RootObject>(textData);
			}
			catch (Exception)
			{
			}
			if (rootObject == null)
			{
				try
				{
					Leaderboards.RootObjectSolo rootObjectSolo = JsonConvert.DeserializeObject<Leaderboards.RootObjectSolo>(textData);
					if (rootObjectSolo != null)
					{
						rootObject = new Leaderboards.RootObject
						{
							dreamlo = new Leaderboards.Dreamlo
							{
								leaderboard = new Leaderboards.Leaderboard
								{
									entry = new List<Leaderboards.Entry>
									{
										rootObjectSolo.dreamlo.leaderboard.entry
									}
								}
							}
						};
					}
				}
				catch (Exception)
				{
				}
			}
			// Every level is filled in, so callers can read dreamlo.leaderboard.entry without null
			// checks; unparseable text ends as an empty entry list.
			if (rootObject == null)
			{
				rootObject = new Leaderboards.RootObject();
			}
			if (rootObject.dreamlo == null)
			{
				rootObject.dreamlo = new Leaderboards.Dreamlo();
			}
			if (rootObject.dreamlo.leaderboard == null)
			{
				rootObject.dreamlo.leaderboard = new Leaderboards.Leaderboard();
			}
			if (rootObject.dreamlo.leaderboard.entry == null)
			{
				rootObject.dreamlo.leaderboard.entry = new List<Leaderboards.Entry>();
			}
			return rootObject;
		}
	}

	/// <summary>
	/// Used for upload requests, whose response body is not read.
	/// </summary>
	private class EmptyDeserializator : IDeserializator<UnityEngine.Object>
	{
		public UnityEngine.Object Deserialize(string textData, byte[] data)
		{
			return null;
		}
	}

	[SerializeField]
	private List<Text> ScoresDaily;

	[SerializeField]
	private List<Text> ScoresGlobal;

	[SerializeField]
	private Plugins.Downloader.Downloader downloader;

	/// <summary>
	/// Null until the first successful fill, and Upload skips a table while it is null; a failed
	/// download keeps the previous list.
	/// </summary>
	private List<Leaderboards.Entry> dailyResults;

	private List<Leaderboards.Entry> globalResults;

	[SerializeField]
	private RectTransform dailyContent;

	[SerializeField]
	private RectTransform globalContent;

	[SerializeField]
	private RectTransform dailyScroll;

	[SerializeField]
	private RectTransform globalScroll;

	[SerializeField]
	private Text dailyButton;

	[SerializeField]
	private Text globalButton;

	public void Init()
	{
		foreach (Text scoreText in this.ScoresDaily)
		{
			scoreText.text = "-----";
		}
		foreach (Text scoreText in this.ScoresGlobal)
		{
			scoreText.text = "-----";
		}
		this.Download();
	}

	public void Show()
	{
		this.Download();
		// Both views are hidden first so that ShowDaily's activeSelf check passes and the daily
		// view is always the one opened.
		this.dailyScroll.gameObject.SetActive(false);
		this.globalScroll.gameObject.SetActive(false);
		this.ShowDaily();
	}

	/// <summary>
	/// Sets the vertical offset of both content panels to 0 and keeps their horizontal offset.
	/// </summary>
	private void ResetPosition()
	{
		this.dailyContent.anchoredPosition = new Vector2(this.dailyContent.anchoredPosition.x, 0f);
		this.globalContent.anchoredPosition = new Vector2(this.globalContent.anchoredPosition.x, 0f);
	}

	public void ShowDaily()
	{
		// Does nothing when the daily view is already visible, so pressing the tab again does not
		// reset the scroll position.
		if (!this.dailyScroll.gameObject.activeSelf)
		{
			this.dailyScroll.gameObject.SetActive(true);
			this.globalScroll.gameObject.SetActive(false);
			this.dailyButton.color = Color.green;
			this.globalButton.color = Color.white;
			this.ResetPosition();
		}
	}

	public void ShowGlobal()
	{
		if (!this.globalScroll.gameObject.activeSelf)
		{
			this.dailyScroll.gameObject.SetActive(false);
			this.globalScroll.gameObject.SetActive(true);
			this.dailyButton.color = Color.white;
			this.globalButton.color = Color.green;
			this.ResetPosition();
		}
	}

    public void Download()
    {
        downloader.Download<RootObject>(new OnlineDataSource("http://dreamlo.com/lb/DAILY_PUBLIC_CODE/json"), new LeaderboardsDeserializator(), FillDaily);
        downloader.Download<RootObject>(new OnlineDataSource("http://dreamlo.com/lb/GLOBAL_PUBLIC_CODE/json"), new LeaderboardsDeserializator(), FillGlobal);
    }

	public void Upload(int result)
	{
		if (!PlayerPrefs.HasKey("Nick"))
		{
			// Creates the same default name as NicknameChanger when none is stored; with ints
			// Random.Range excludes the upper bound, so the number is 1001 to 9998.
			PlayerPrefs.SetString("Nick", "Player " + UnityEngine.Random.Range(1001, 9999));
			PlayerPrefs.Save();
		}
		// The name is escaped because it becomes a path segment of the request URL.
		string nick = Uri.EscapeDataString(PlayerPrefs.GetString("Nick"));


        // The result is sent if fewer than 10 entries are listed or it beats any listed score;
        // e.g. ten entries with the lowest at 500 send 600 but not 400.
        if (dailyResults != null && (dailyResults.Count < 10 || dailyResults.Any(r => r.Score < result)))
        {
            // Once the upload request completes, both tables are downloaded again.
            downloader.Download<UnityEngine.Object>(new OnlineDataSource("http://dreamlo.com/lb/DAILY_PRIVATE_CODE/add/" + nick + "/" + result), new EmptyDeserializator(), delegate {
                this.Download();
            });

    }
        if (globalResults != null && (globalResults.Count < 10 || globalResults.Any(r => r.Score < result)))
        {
            downloader.Download<UnityEngine.Object>(new OnlineDataSource("http://dreamlo.com/lb/GLOBAL_PRIVATE_CODE/add/" + nick + "/" + result), new EmptyDeserializator(), delegate {
                this.Download();
            });
        }
    }

    private void FillDaily(Downloader.DownloadResult<RootObject> result)
    {
        // Slots are reset before the success check, so a failure or a shorter list leaves dashes
        // in the unused rows.
        foreach (Text scoreText in this.ScoresDaily)
        {
            scoreText.text = "-----";
        }

        if (!result.Success)
        {
            return;
        }

        dailyResults = result.Data.dreamlo.leaderboard.entry;

        // Bounded by both counts: 15 entries with 10 slots fill 10 rows; 3 entries leave 7 rows of
        // dashes.
        for (int i = 0; i < dailyResults.Count && i < ScoresDaily.Count; i++)
        {
            ScoresDaily[i].text = string.Concat((i + 1), ". ", dailyResults[i].name, " - ", dailyResults[i].score);
        }
    }

    /// <summary>
    /// Works like FillDaily, using the global list and slots.
    /// </summary>
    private void FillGlobal(Downloader.DownloadResult<RootObject> result)
    {
        foreach (Text scoreText in this.ScoresGlobal)
        {
            scoreText.text = "-----";
        }

        if (!result.Success)
        {
            return;
        }

        globalResults = result.Data.dreamlo.leaderboard.entry;

        for (int i = 0; i < globalResults.Count && i < ScoresGlobal.Count; i++)
        {
            ScoresGlobal[i].text = string.Concat((i + 1), ". ", globalResults[i].name, " - ", globalResults[i].score);
        }

    }
}
