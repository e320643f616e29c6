/*
 * Lays out a 50-day calendar as five weeks of ten days and dresses it for one cycle. Init marks
 * past, current and fatigue state, then places location and road stickers and date strips from the
 * save's calendar for that cycle. Each sticker or checkmark not yet seen is flagged seen and
 * queued in animationData. DoStickerAnimation then plays that queue, so it must run after Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Mivitec {

public class CalendarPage : MonoBehaviour {
  static readonly Vector2Int size = new Vector2Int(10, 5);
  const int kWidth = 10;
  const int kHeight = 5;

  public CalendarDay dayPrefab;
  public DateStrip dateStripPrefab;

  public Vector2 padding = new Vector2(0.1f, 0.1f);

  /// <summary>
  /// Index i holds day i + 1, so day numbers from the save must lie in 1..50.
  /// </summary>
  [Hidden] public CalendarDay[] days = new CalendarDay[50];

  public Sprite caravanSprite;

  public float dateStripPadding = 0.1f;

  /// <summary>
  /// Filled by Init and trimmed by DoStickerAnimation; nothing here clears it between calls.
  /// </summary>
  public List<AnimationData> animationData = new List<AnimationData>(10);

  public struct AnimationData {
    public int day;
    public StickerType type;
    public SpriteRenderer spriteRenderer;
    public DateStrip strip;
  }

  public struct DateStripData {
    public string id;
    public int start;
    public int end;
    public bool check;
    public string text;
    public DateData data;
    public DateUnlockData unlockData;
  }

  public enum StickerType {
    Location,
    Road,
    Check
  }

  public Material additiveTintMaterial;

  public ParticleSystem particlesPrefab;

  private List<DateStrip> dateStrips = new List<DateStrip>(10);

  public void Init(int cycle, int time) {
    dateStrips.Clear();

    var save = SaveManager.Instance;
    var globalData = GlobalData.Instance;

    // Only the save's current cycle has a "today"; time is 1-based, so time 1 marks no past days.
    // Any other cycle is drawn fully in the past.
    if (cycle == save.Cycle) {
      int currentIndex = time - 1;
      days[currentIndex].currentDay.gameObject.SetActive(true);
      for (int i = 0; i < currentIndex; i++) {
        days[i].SetPast();
      }
    }
    else {
      foreach (var day in days) {
        day.SetPast();
      }
    }

    // Days flagged as fatigue days keep their fatigue look, and only once fatigue has been gained.
    if (SaveManager.Instance.gotFatigue) {
      for (int i = 0; i < 50; i++) {
        var day = days[i];
        if (!globalData.IsFatigueDay(i + 1)) {
          day.SetNoFatigue();
        }
      }
    }
    else {
      foreach (var day in days) {
        day.SetNoFatigue();
      }
    }

    {
      var masterLocationData = MasterLocationData.Instance;
      var unlockData = save.calendar[cycle];

      // Days holding more than one location unlock get one generic tooltip instead of a per-NPC
      // line.
      var locationsMultiDay = (
        from r in unlockData.locations
        group r by r.day into g
        where g.Count() > 1
        select g.Key)
        .ToList();

      foreach (var udata in unlockData.locations) {
        var npcName = save.Story.GetNPCOrVisitorName(udata.npc);

        var day = days[udata.day - 1];
        var tooltip = locationsMultiDay.Contains(udata.day) ?
          "I learned about multiple locations!" :
          save.Story.GetUnlockedLocationText(npcName, udata.id);

        day.SetLocation(masterLocationData.Get(udata.id).sticker, tooltip);
        // Setting seen writes back into the save data, so each unlock animates only once.
        if (!udata.seen) {
          udata.seen = true;
          animationData.Add(new AnimationData() {type = StickerType.Location, day = udata.day, spriteRenderer = day.locationIcon});
        }
      }
    }

    {
      var masterRoadData = MasterRoadData.Instance;
      var unlockData = save.calendar[cycle];

      var roadsMultiDay = (
        from r in unlockData.roads
        group r by r.day into g
        where g.Count() > 1
        select g.Key)
        .ToList();

      foreach (var udata in unlockData.roads) {
        var npcName = save.Story.GetNPCOrVisitorName(udata.npc);

        var day = days[udata.day - 1];
        var tooltip = roadsMultiDay.Contains(udata.day) ?
          "I learned about multiple roads!" :
          save.Story.GetUnlockedRoadText(npcName, udata.id, udata.rev);

        day.SetRoad(masterRoadData.Get(udata.id).sticker, tooltip);
        if (!udata.seen) {
          udata.seen = true;
          animationData.Add(new AnimationData() {type = StickerType.Road, day = udata.day, spriteRenderer = day.roadIcon});
        }
      }
    }

    {
      var dateData = MasterDateData.Instance;
      var unlockData = save.calendar[cycle];
      var allDates = unlockData.dates
        .Select(dul => {
          var id = dul.id;
          var data = dateData.Get(id);
          var text = save.Story.GetDateText(id, out bool check);
          var start = save.Story.GetDateStart(id);
          var end = save.Story.GetDateEnd(id);
          return new DateStripData() {id = id, unlockData = dul, start = start, end = end, text = text, check = check, data = data};
        })
        .ToList();

      // Sorting by start day fixes each date's index, which sets its draw order and which strip
      // claims a row first.
      allDates.Sort((a, b) => a.start.CompareTo(b.start));

      for (int i = 0; i < allDates.Count; i++) {
        var dateStripData = allDates[i];
        var strip = AddDate(dateStripData, i);
        if (dateStripData.check && !dateStripData.unlockData.seen) {
          dateStripData.unlockData.seen = true;
          // The animation is keyed to the date's start day and plays on the checkmark of its first
          // strip.
          animationData.Add(new AnimationData() {type = StickerType.Check, day = dateStripData.start, spriteRenderer = strip.checkmark, strip = strip});
        }
      }

      // Offset dates that have too many dates in a week
      for (int i = 0; i < 5; i++) {
        // A week's row count is its highest strip row plus one.
        int numRows = 0;
        var strips = dateStrips.Where(ds => ds.week == i);
        foreach (var strip in strips) {
          numRows = Mathf.Max(numRows, strip.row + 1);
        }
        if (numRows > 3) {
          // Moves strips by row so the last row shifts (numRows - 3) * 0.74. Example: 5 rows give
          // 2 * 0.74 / 4 = 0.37 per row, so row 4 moves 1.48.
          float offset = (numRows - 3) * 0.74f;
          offset /= (numRows - 1);
          foreach (var strip in strips) {
            strip.transform.Translate(0.0f, strip.row * offset, 0.0f, Space.Self);
          }
        }
      }
    }
  }

  /// <summary>
  /// Splits a date's day range at week boundaries, one strip per week, and returns the first strip.
  /// Example: days 8 to 14 give indices 7..9 in week 0, which shows the text, then 10..13 in week
  /// 1, which shows a left box and tooltip.
  /// </summary>
  private DateStrip AddDate(DateStripData data, int index) {
    DateStrip firstStrip = null;

    int startIndex = data.start - 1;
    int endIndex = data.end - 1;

    int dayindex = startIndex;
    int lastIndex = endIndex;

    int startWeek = dayindex / 10;
    int endWeek = lastIndex / 10;

    // Half a day box's width, so a strip spans from the left edge of its first day to the right
    // edge of its last.
    float offset = dayPrefab.box.sprite.bounds.size.x/2.0f;

    for (int j = startWeek; j <= endWeek; j++) {
      int endOfWeek = (j + 1) * 10 - 1;
      // Clips the strip to the end of week j, whose last index is (j + 1) * 10 - 1.
      lastIndex = Mathf.Min(endIndex, endOfWeek);
      var startDay = days[dayindex];
      var lastDay = days[lastIndex];
      float left = startDay.transform.localPosition.x - offset;
      float right = lastDay.transform.localPosition.x + offset;

      var obj = UnityEngine.Object.Instantiate(dateStripPrefab, transform, false);
      dateStrips.Add(obj);

      // Later dates in the sorted order draw above earlier ones.
      obj.sortingGroup.sortingOrder += index;

      // The row is taken from the strip's first day only. The days it covers are then marked used,
      // which steers row choices for later dates.
      int row = startDay.GetNextStripRowIndex();
      obj.week = dayindex / 10;
      obj.row = row;

      obj.transform.localPosition = new Vector3(left + dateStripPadding, startDay.GetStripY(row), 0.0f);

      obj.SetWidth(right - left - dateStripPadding * 2);

      obj.SetText(j == startWeek ? data.text : "");
      obj.SetColor(data.data.color);

      // Left tooltip
      if (j > startWeek) {
        // Continuation strips show a left box and carry the date text as a tooltip, since only the
        // first strip shows it.
        obj.leftBox.gameObject.SetActive(true);
        obj.SetTooltip(data.text);
      }
      if (j < endWeek) {
        obj.rightBox.gameObject.SetActive(true);
      }

      if (data.data.type == DateType.Caravan) {
        obj.checkbox.sprite = caravanSprite;
      }

      obj.checkmark.gameObject.SetActive(data.check);

      if (firstStrip == null) {
        firstStrip = obj;
      }

      for (int i = dayindex; i <= lastIndex; i++) {
        days[i].rows[row] = true;
      }

      // The next week's strip starts on the day after this one ends.
      dayindex = lastIndex + 1;
    }

    return firstStrip;
  }

  /// <summary>
  /// Builds one sequence that reveals each queued sticker with a staggered start and does not play
  /// it.
  /// </summary>
  public Sequence DoStickerAnimation() {
    var seq = DOTween.Sequence();

    // Orders by day, then by sticker kind, and keeps at most the last five entries, replacing the
    // list.
    animationData = animationData
      .OrderBy(d => d.day)
      .ThenBy(d => d.type)
      .Skip(Mathf.Max(0, animationData.Count() - 5))
      .ToList();

    float totalCheckSoundOffset = 0.0f;

    for (int i = 0; i < animationData.Count; i++) {
      var data = animationData[i];
      bool isCheck = data.type == StickerType.Check;

      var icon = data.spriteRenderer;
      var particles = Instantiate(particlesPrefab);

      particles.transform.SetParent(icon.transform.parent);
      particles.WithParentLayer();
      particles.transform.localPosition = icon.transform.localPosition;

      icon.sharedMaterial = additiveTintMaterial;
      // The icon starts invisible and enlarged, then shrinks back to originalScale.
      icon.color = ColorHelpers.SetAlpha(ColorHelpers.whiteThird, 0.0f);

      var originalScale = icon.transform.localScale;
      icon.transform.localScale = originalScale * 1.15f;

      var iconSeq = DOTween.Sequence();

      if (isCheck) {
        // Checks reveal by sliding the strip's mask out over 0.25 s and back over 0.25 s, so their
        // icon stays transparent.
        icon.color = ColorHelpers.SetAlpha(Color.white, 0.0f) * 0.7f;

        iconSeq.AppendCallback(data.strip.InitCheckMask)
          .Append(
            data.strip.checkMask.transform.DOLocalMoveX(data.strip.maskTarget1, 0.25f).SetEase(Ease.OutExpo)
          )
          .Append(
            data.strip.checkMask.transform.DOLocalMoveX(data.strip.maskTarget2, 0.25f).SetEase(Ease.InExpo)
          )
          .AppendCallback(data.strip.DeinitCheckMask);
      }
      else {
        iconSeq.Append(
          icon.DOFade(1.0f, 0.125f).SetEase(Ease.Linear)
        );
      }
      // The color and scale tweens are joined to the interval, so they start together with it. The
      // callback fires 0.3 s into this icon's sequence.
      iconSeq
        .AppendInterval(0.125f)
        .Join(icon.DOColor(Color.black, 0.208f).SetEase(Ease.InExpo))
        .Join(icon.transform.DOScale(originalScale, 0.208f).SetEase(Ease.InExpo))
        .InsertCallback(0.300f, () => {
          Sound.Play_UI_reward_small(gameObject);
          particles.Play();
        });

      // Icons start 0.167 s apart, plus 0.375 s for each earlier check. Example: a check first
      // makes the next icon start at 0.167 + 0.375 = 0.542 s.
      seq.Insert(i * 0.167f + totalCheckSoundOffset, iconSeq);

      if (data.type == StickerType.Check) {
        totalCheckSoundOffset += 0.375f;
      }
    }

    return seq;
  }
}

}
