/*
 * Annotates each view found among the input units. It deletes or keeps annotations this command
 * marked as its own on earlier runs, seeds an occupancy grid with obstacles, and collects point
 * and linear MEP members. Those members become sized placement requests, a planner chooses their
 * positions, and tags, notes and spot elevations are then created in one transaction. Each request
 * and its creation payload share an owner key: the host unique id plus a kind suffix such as
 * ":tag", ":run0", ":spot0", ":slope" or ":risedrop". Reruns match existing annotations by that
 * key. Two caches keyed by unique id are cleared at the start of every view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Model.Commands;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.SmartAnnotation;
using EvraVio.CYROREX.Model.Enums.SmartAnnotation;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.SmartAnnotation;
using EvraVio.CYROREX.Revit.Commands.SpotAnnotations;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Revit.Core.Commands;

namespace EvraVio.CYROREX.Revit.Commands.SmartAnnotation;

/// <summary>
/// Smart MEP Annotation: for each selected view, places collision-checked tags,
/// slope tags, rise/drop notes and run-grouped spot elevations for the selected
/// MEP elements, and logs review notes.
/// </summary>
[Transaction(TransactionMode.Manual)]
public class SmartAnnotateCommand : CYROREXExternalCommand
{
	/// <summary>
	/// Revit stores lengths in feet. Elevations are converted to meters with this factor and
	/// divided back when a Double parameter is written.
	/// </summary>
	private const double FeetToMeters = 0.3048;

	public override List<CYROREXElementUnit> Execute(ISDWTaskSettings taskSettings, List<CYROREXElementUnit> cyrorexElementUnits, Action<int>? updateProgressBar)
	{
		CYROREXLogger.ResetTraceBaseline();
		// Settings of any other type, or null, fall back to the defaults instead of failing the
		// run.
		var settings = taskSettings as SmartAnnotationSettings ?? SmartAnnotationSettings.CreateDefault();
		Document doc = RevitState.Document;
		// The input units are split into views to annotate and elements whose categories restrict
		// what gets collected.
		var (views, elements) = Commands.SpotAnnotations.SpotAnnotationDuplicateGuard.SplitViewsAndElements(doc, cyrorexElementUnits);
		// Holds the category ids of the selected elements; it is handed to the collector for every
		// view.
		var selectedCategories = new HashSet<int>();
		foreach (var element in elements)
		{
			// Reading a category can throw; such elements are skipped so the rest still contribute
			// their category.
			try
			{
				if (element.Category is { } category)
				{
					selectedCategories.Add((int)category.Id.Value);
				}
			}
			catch (Exception) { }
		}
		// Clamped to 1 so the slice arithmetic never divides by zero; with no views the loop does
		// not run and progress jumps to 100.
		int viewCount = Math.Max(1, views.Count);
		for (int i = 0; i < views.Count; i++)
		{
			// Each view gets an integer share of 0..100. With 3 views, view 1 gets 33..66; a
			// view-local 50 maps to 33 + 50*33/100 = 49. Out-of-range view percentages are clamped
			// to 0..100 first.
			int sliceStart = i * 100 / viewCount;
			int sliceEnd = (i + 1) * 100 / viewCount;
			Action<int>? viewProgress = updateProgressBar == null ? null : (Action<int>)(pct => updateProgressBar(sliceStart + Math.Min(Math.Max(pct, 0), 100) * (sliceEnd - sliceStart) / 100));
			// A failing view is logged as Failed with the exception message and the remaining
			// views still run.
			try
			{
				ExecuteView(doc, views[i], settings, selectedCategories, viewProgress);
			}
			catch (Exception ex)
			{
				CYROREXLogger.Log(new TaskLog { ElementAction = ElementAction.SmartAnnotationsCreated, Status = Status.Failed, ElementName = views[i].Name, ElementId = views[i].Id.ToString(), Notes = ex.Message });
			}
		}
		updateProgressBar?.Invoke(100);
		// The same input list is returned; created annotations are not added to it.
		return cyrorexElementUnits;
	}

	/// <summary>
	/// Keyed only by unique id although the hash also depends on the view, so it is cleared at the
	/// start of each view.
	/// </summary>
	private readonly Dictionary<string, string> hostHashCache = new Dictionary<string, string>();

	/// <summary>
	/// Memoizes the host hash, so an element hosting several requests in one view is hashed once.
	/// </summary>
	private string HashOf(Element element, View view)
	{
		string key = element.UniqueId;
		if (!hostHashCache.TryGetValue(key, out string? cached))
		{
			hostHashCache[key] = cached = SmartAnnotationOwnership.HashHost(element, view);
		}
		return cached;
	}

	private void ExecuteView(Document doc, View view, SmartAnnotationSettings settings, HashSet<int> selectedCategories, Action<int>? progress)
	{
		var mapper = new SheetSpaceMapper(view);
		// Both caches are keyed by unique id only and hold view-dependent data, so they must not
		// carry over between views.
		hostHashCache.Clear();
		spotFaceCache.Clear();
		var viewPlan = new ViewAnnotationPlan { View = view };

		// --- Ownership: keep current annotations, delete the outdated -------------------
		var doneOwnerKeys = new HashSet<string>();
		// Ids of owned annotations scheduled for deletion; they are passed to obstacle seeding
		// together with the grid.
		var selectedIdSet = new HashSet<ElementId>();
		// True when any discipline configures a slope tag type. Only the slope case of the
		// text-note regeneration below uses it.
		bool anySpotElevations = settings.Disciplines.Any(d => !string.IsNullOrEmpty(d.SlopeTagTypeUniqueId));
		foreach (var owned in SmartAnnotationOwnership.CollectOwned(doc, view))
		{
			// An empty host uid, or a host that no longer exists, leaves host null, and the
			// annotation is treated as orphaned.
			var host = string.IsNullOrEmpty(owned.HostUid) ? null : doc.GetElement(owned.HostUid);
			// Compares the stored hash with the host's current hash. Only existing hosts can count
			// as changed.
			bool changed = host != null && HashOf(host, view) != owned.HostHash;
			// FullReset deletes every owned annotation. TagUntaggedOnly deletes only orphans and
			// keeps annotations on changed hosts. Any other mode deletes orphans and changed ones.
			bool outdated = settings.RerunMode switch
			{
				SmartAnnotationRerunMode.FullReset => true,
				SmartAnnotationRerunMode.TagUntaggedOnly => host == null,
				_ => host == null || changed
			};
			// Text-note fallbacks of these kinds are regenerated so that native annotations can replace them.
			if (!outdated && settings.RerunMode != SmartAnnotationRerunMode.TagUntaggedOnly && owned.Annotation is TextNote)
			{
				// The kind is the text after the last colon; "abc:run2" gives "run2". A key
				// without a colon yields index 0, and the kind becomes empty and matches nothing.
				int key = owned.OwnerKey.LastIndexOf(':') + 1;
				string kind = key > 0 && key <= owned.OwnerKey.Length ? owned.OwnerKey.Substring(key) : "";
				// Run, tag and spot text notes are always regenerated outside TagUntaggedOnly.
				// Slope text notes are regenerated only when a slope tag type exists.
				if (kind.StartsWith("run") || kind == "tag" || kind.StartsWith("spot") || (kind == "slope" && anySpotElevations))
				{
					outdated = true;
				}
			}
			if (outdated)
			{
				// Deletion happens later inside the creation transaction, not here.
				viewPlan.ToDelete.Add(owned.Annotation.Id);
				selectedIdSet.Add(owned.Annotation.Id);
			}
			else
			{
				// A kept owner key makes BuildRequests skip that request, so the existing
				// annotation is not duplicated.
				doneOwnerKeys.Add(owned.OwnerKey);
				viewPlan.KeptExisting++;
			}
		}
		progress?.Invoke(10);

		// --- Obstacles and the occupancy grid -------------------------------------------
		var grid = new OccupancyGrid(5);
		SmartAnnotationObstacles.Seed(doc, view, mapper, grid, selectedIdSet);
		progress?.Invoke(25);

		// --- Collection -----------------------------------------------------------------
		var (linears, points) = SmartAnnotationCollector.Collect(doc, view, mapper, settings, selectedCategories);
		progress?.Invoke(35);
		// The datum in feet is subtracted from every displayed elevation; see DatumZFeet.
		double datumZFeet = DatumZFeet(doc, settings);
		// Sorted ascending, so NearestLevelName resolves ties to the lower level.
		var levels = new FilteredElementCollector(doc).OfClass(typeof(Level)).OfType<Level>().OrderBy(l => l.Elevation).ToList();

		// --- Build annotation requests with measured sizes -------------------------------
		var measurer = new TagExtentMeasurer(doc, view, mapper);
		var requests = new List<AnnotationRequest>();
		var ordersByKey = new Dictionary<string, CreationOrder>();

		// Tag measurement needs an open transaction; it is rolled back afterwards.
		bool needsMeasurement = linears.Any(l => !string.IsNullOrEmpty(l.Rule.TagTypeUniqueId) || !string.IsNullOrEmpty(l.DisciplineSettings.SlopeTagTypeUniqueId)) ||
								points.Any(p => !string.IsNullOrEmpty(p.Rule.TagTypeUniqueId));
		// When no tag type is configured, only text is measured and the same build runs without a
		// transaction.
		if (needsMeasurement)
		{
			using var transaction = new Transaction(doc, "EvraVio Smart Annotate (measure)");
			transaction.Start();
			BuildRequests(view, mapper, settings, linears, points, levels, datumZFeet, measurer, doneOwnerKeys, requests, ordersByKey, viewPlan);
			// Rolling back discards whatever the measurement created in the model; only sizes,
			// texts and references to existing elements survive in the requests and orders.
			transaction.RollBack();
		}
		else
		{
			BuildRequests(view, mapper, settings, linears, points, levels, datumZFeet, measurer, doneOwnerKeys, requests, ordersByKey, viewPlan);
		}
		progress?.Invoke(55);

		// --- Placement ------------------------------------------------------------------
		var options = new LayoutOptions
		{
			StandoffMm = settings.StandoffMm,
			StackSpacingMm = settings.StackSpacingMm,
			CongestionWindowMm = settings.CongestionWindowMm,
			CongestionThreshold = settings.CongestionThreshold,
			PreferredSide = (int)settings.PreferredSide,
			HighQuality = settings.HighQuality
		};
		// The planner works in paper space against the seeded grid and returns one placement per
		// request plus review entries.
		var result = new PlacementPlanner(grid, options).Plan(requests);
		viewPlan.Review.AddRange(result.Review);
		foreach (var planned in result.Placements)
		{
			// Skipped placements, and placements whose key has no payload, produce no order, so
			// nothing is created for them.
			if (planned.Outcome != PlacementOutcome.Skipped && ordersByKey.TryGetValue(planned.Request.Key, out var orderData))
			{
				// The chosen rectangle, leader and outcome are attached to the payload; the
				// creators read them from Plan.
				orderData.Plan = planned;
				viewPlan.Orders.Add(orderData);
			}
		}
		progress?.Invoke(70);

		// --- One transaction: delete outdated, create new, write parameters, overlap pass
		CreateAnnotations(doc, view, mapper, settings, linears, viewPlan);
		progress?.Invoke(95);
		// Logging runs after the creation transaction so the counts reflect the final orders and
		// review entries.
		WriteLogs(view, viewPlan);
	}

	/// <summary>Turns collected members (measured when needed) into requests plus their creation payloads.</summary>
	private void BuildRequests(View view, SheetSpaceMapper mapper, SmartAnnotationSettings settings, List<CollectedLinear> linears, List<CollectedPoint> points, List<Level> levels, double datumZFeet, TagExtentMeasurer measurer, HashSet<string> doneOwnerKeys, List<AnnotationRequest> requests, Dictionary<string, CreationOrder> ordersByKey, ViewAnnotationPlan viewPlan)
	{
		// --- Point hosts: equipment tags and congestion-thinned grouped markers ---------
		foreach (var point in ThinPointGroups(points, settings))
		{
			// Point hosts use a single ":tag" owner key each.
			string ownerKey = point.UniqueId + ":tag";
			if (doneOwnerKeys.Contains(ownerKey))
			{
				continue;
			}
			string tagText = point.TagText;
			// A configured tag type is measured as a real tag; otherwise the text is measured as a
			// note.
			var (width, height) = !string.IsNullOrEmpty(point.Rule.TagTypeUniqueId)
				? measurer.MeasureTag(point.Element, point.Rule.TagTypeUniqueId!, tagText.Length)
				: measurer.MeasureText(tagText);
			var request = new AnnotationRequest
			{
				Key = ownerKey,
				ElementKey = point.UniqueId,
				Priority = point.IsEquipment ? AnnotationPriority.Equipment : AnnotationPriority.PointElement,
				Anchor = point.LocationPaper,
				WidthMm = width,
				HeightMm = height,
				Text = tagText
			};
			requests.Add(request);
			// The host hash is stored with the order and later written onto the annotation, so the
			// next run can tell whether the host changed.
			ordersByKey[ownerKey] = new CreationOrder { Kind = OrderKind.Tag, HostUniqueId = point.UniqueId, HostHash = HashOf(point.Element, view), Text = tagText, TagTypeUniqueId = point.Rule.TagTypeUniqueId ?? "", HostElement = point.Element };
		}

		// --- Linear hosts: run tags, slope tags, rise/drop, spot elevations, review -----
		var grouped = linears.GroupBy(l => l.Discipline);
		foreach (var disciplineGroup in grouped)
		{
			// Only horizontal members form runs; vertical members get rise/drop notes below.
			var horizontals = disciplineGroup.Where(l => !l.IsVertical).ToList();
			// ElevationKey is the mid Z in meters, rounded to millimetres: start 10 ft and end
			// 10.02 ft give 10.01 * 0.3048 = 3.051048, stored as 3.051.
			var runInputs = horizontals.Select(l => new RunSegmentInput
			{
				ElementKey = l.UniqueId,
				Start = l.StartPaper,
				End = l.EndPaper,
				SizeKey = l.SizeText,
				SystemKey = l.SystemText,
				ElevationKey = Math.Round((l.StartZFeet + l.EndZFeet) / 2.0 * FeetToMeters, 3),
				StartZ = l.StartZFeet * FeetToMeters,
				EndZ = l.EndZFeet * FeetToMeters
			}).ToList();
			// Keeps the first linear for each unique id so each run segment can be mapped back to
			// its member.
			var byId = new Dictionary<string, CollectedLinear>();
			foreach (var linear in horizontals)
			{
				if (!byId.ContainsKey(linear.UniqueId))
				{
					byId[linear.UniqueId] = linear;
				}
			}
			// Segments are joined within 1 mm, 5 degrees and 0.02 m of elevation.
			var runs = RunGrouping.Group(runInputs, joinToleranceMm: 1.0, angleToleranceDeg: 5.0, elevationToleranceM: 0.02);
			foreach (var run in runs)
			{
				// The member of the run's first segment supplies the rule and discipline settings
				// for the whole run.
				var representative = byId[run.Segments[0].ElementKey];
				// A run shorter than the rule's minimum gets nothing, including no slope tag and
				// no review checks.
				if (run.TotalLengthMm < representative.Rule.MinLengthMm)
				{
					continue;
				}
				// One run tag, and possibly one spot, per repeat anchor; the anchor index i
				// becomes part of both owner keys.
				var anchors = run.RepeatPoints(representative.Rule.RepeatIntervalMm);
				bool wantElevation = representative.DisciplineSettings.ElevationEnabled;
				bool spotMode = settings.ElevationOutputMode == ElevationOutputMode.NativeSpotElevations;
				for (int i = 0; i < anchors.Count; i++)
				{
					string runKey = representative.UniqueId + ":run" + i;
					string spotKey = representative.UniqueId + ":spot" + i;
					bool spotDone = doneOwnerKeys.Contains(spotKey);
					// Elevation mode as a Spot Elevation near the repeat anchor.
					if (wantElevation && spotMode && !spotDone)
					{
						// Spots sit away from the run-tag fraction (i + 0.5) / n. With 3 anchors
						// the spots fall at 0.067, 0.4 and 0.733 while the tags fall at 0.167, 0.5
						// and 0.833; a single anchor uses 0.32 against 0.5.
						double fraction = anchors.Count == 1 ? 0.32 : (i + 0.2) / anchors.Count;
						// A null target leaves spotDone false, which lets the run tag absorb the
						// elevation text when merging is enabled.
						var target = SpotTarget(representative, run.PointAtFraction(fraction), fraction, mapper);
						if (target.HasValue)
						{
							spotDone = true;
							// The elevation is taken at the same fraction as the spot, so the text
							// matches the sloped position.
							double meters = ElevationValueMeters(representative, fraction, datumZFeet, representative.DisciplineSettings.ElevationReference);
							string text = EvraVio.CYROREX.Model.SmartAnnotation.ElevationMath.Format(representative.DisciplineSettings.ElevationPrefix, meters, representative.DisciplineSettings.ElevationFormat);
							var (width, height) = measurer.MeasureText(text);
							requests.Add(new AnnotationRequest
							{
								Key = spotKey,
								ElementKey = representative.UniqueId,
								Priority = AnnotationPriority.LinearRun,
								Anchor = mapper.ToPaper(target.Value.point),
								WidthMm = width,
								HeightMm = height,
								Text = text
							});
							// The face reference and the point on it are carried to creation,
							// where they become the spot elevation's reference and origin.
							ordersByKey[spotKey] = new CreationOrder { Kind = OrderKind.SpotElevation, HostUniqueId = representative.UniqueId, HostHash = HashOf(representative.Element, view), Text = text, HostElement = representative.Element, SpotTypeUniqueId = representative.DisciplineSettings.SpotElevationTypeUniqueId ?? "", SpotReference = target.Value.reference, SpotOrigin = target.Value.point };
						}
					}
					// This check comes after the spot request, so a kept run tag does not stop a
					// new spot from being requested.
					if (doneOwnerKeys.Contains(runKey))
					{
						continue;
					}
					double runFraction = anchors.Count == 1 ? 0.5 : (i + 0.5) / anchors.Count;
					// Merging happens only in native-spot mode when no spot exists or could be
					// targeted for this anchor; in other output modes the tag stays size and
					// system only.
					bool merge = wantElevation && spotMode && !spotDone && settings.MergeElevationWithSizeTag;
					string tagRunText = RunTagText(representative, settings, runFraction, datumZFeet, merge);
					var (runWidth, runHeight) = !string.IsNullOrEmpty(representative.Rule.TagTypeUniqueId)
						? measurer.MeasureTag(representative.Element, representative.Rule.TagTypeUniqueId!, tagRunText.Length)
						: measurer.MeasureText(tagRunText);
					var runRequest = new AnnotationRequest
					{
						Key = runKey,
						ElementKey = representative.UniqueId,
						Priority = AnnotationPriority.LinearRun,
						Anchor = anchors[i],
						WidthMm = runWidth,
						HeightMm = runHeight,
						Text = tagRunText
					};
					requests.Add(runRequest);
					ordersByKey[runKey] = new CreationOrder { Kind = OrderKind.Tag, HostUniqueId = representative.UniqueId, HostHash = HashOf(representative.Element, view), Text = tagRunText, TagTypeUniqueId = representative.Rule.TagTypeUniqueId ?? "", HostElement = representative.Element };
				}

				// Slope tag: fixed position beside the run, rotated with it.
				AddSlopeRequest(run, representative, settings, measurer, doneOwnerKeys, requests, ordersByKey, viewPlan, view);
				AddReviewChecks(run, representative, viewPlan);
			}
			// Vertical hosts: rise/drop notes.
			foreach (var vertical in disciplineGroup.Where(l => l.IsVertical))
			{
				// Verticals are handled only when rise/drop tags are enabled for their discipline.
				if (!vertical.DisciplineSettings.RiseDropTagsEnabled)
				{
					continue;
				}
				string ownerKey = vertical.UniqueId + ":risedrop";
				if (doneOwnerKeys.Contains(ownerKey))
				{
					continue;
				}
				// In both branches the chosen Z equals EndZFeet: the higher end when rising, the
				// lower end when falling.
				bool rising = vertical.EndZFeet >= vertical.StartZFeet;
				double level = rising ? Math.Max(vertical.StartZFeet, vertical.EndZFeet) : Math.Min(vertical.StartZFeet, vertical.EndZFeet);
				string levelName = NearestLevelName(levels, level);
				string arrow = rising ? vertical.DisciplineSettings.RiseTextPattern : vertical.DisciplineSettings.DropTextPattern;
				// The rise or drop pattern receives the level name as {0}; Trim removes stray
				// spaces when size or system text is empty. A malformed pattern throws, and the
				// catch in Execute then fails the whole view.
				string riseText = $"{vertical.SizeText} {vertical.SystemText} {string.Format(arrow, levelName)}".Trim();
				var (rWidth, rHeight) = measurer.MeasureText(riseText);
				requests.Add(new AnnotationRequest
				{
					Key = ownerKey,
					ElementKey = vertical.UniqueId,
					Priority = AnnotationPriority.PointElement,
					Anchor = vertical.StartPaper,
					WidthMm = rWidth,
					HeightMm = rHeight,
					Text = riseText
				});
				ordersByKey[ownerKey] = new CreationOrder { Kind = OrderKind.Note, HostUniqueId = vertical.UniqueId, HostHash = HashOf(vertical.Element, view), Text = riseText, HostElement = vertical.Element };
			}
		}
	}

	/// <summary>Repeat markers: one per member, except (TagOncePerGroup) one per cluster of same-category, same-type members within twice the congestion window.</summary>
	private List<CollectedPoint> ThinPointGroups(List<CollectedPoint> points, SmartAnnotationSettings settings)
		{
			var result = new List<CollectedPoint>();
			// TagOncePerGroup members group by category and type id; every other point forms its
			// own group keyed by its unique id.
			foreach (var group in points.GroupBy(p => p.Rule.TagOncePerGroup ? p.Rule.CategoryId + "|" + p.Element.GetTypeId().Value : p.UniqueId))
			{
				var members = group.ToList();
				// Singletons and rules without TagOncePerGroup pass through unchanged.
				if (members.Count == 1 || !members[0].Rule.TagOncePerGroup)
				{
					result.AddRange(members);
					continue;
				}
				// Cluster by proximity; tag the first member and fold the rest into "(xN)".
				var remaining = new List<CollectedPoint>(members);
				// Greedy clustering: the first remaining point seeds a cluster of every point
				// within twice the congestion window of it, not transitively. With a 10 mm window,
				// points at 0, 15 and 25 mm give a cluster {0, 15} marked "(x2)", and 25 becomes
				// the next seed on its own.
				while (remaining.Count > 0)
				{
					var seed = remaining[0];
					var cluster = remaining.Where(m => m.LocationPaper.DistanceTo(seed.LocationPaper) <= settings.CongestionWindowMm * 2.0).ToList();
					foreach (var c in cluster)
					{
						// The seed is at distance 0 and is always in its own cluster, so every
						// pass removes at least one point and the loop ends.
						remaining.Remove(c);
					}
					if (cluster.Count > 1)
					{
						// The count is written onto the seed's own TagText, so it also changes the
						// collected point object.
						seed.TagText = $"{seed.TagText} (x{cluster.Count})";
					}
					result.Add(seed);
				}
			}
			return result;
		}

	/// <summary>Run tag body: the size/system tag, with the elevation block appended when merged.</summary>
	private string RunTagText(CollectedLinear linear, SmartAnnotationSettings settings, double fraction, double datumZFeet, bool mergeElevation)
		{
			// Trim keeps the tag clean when size or system text is empty; the underground suffix
			// goes before any elevation lines.
			string baseTag = (linear.SizeText + " " + linear.SystemText).Trim();
			if (linear.IsUnderground)
			{
				baseTag += linear.DisciplineSettings.UndergroundSuffix;
			}
			if (!mergeElevation)
			{
				return baseTag;
			}
			return baseTag + "\n" + ElevationBlockText(linear, fraction, datumZFeet);
		}

	private string ElevationBlockText(CollectedLinear linear, double fraction, double datumZFeet)
		{
			double meters = ElevationValueMeters(linear, fraction, datumZFeet, linear.DisciplineSettings.ElevationReference);
			string text = EvraVio.CYROREX.Model.SmartAnnotation.ElevationMath.Format(linear.DisciplineSettings.ElevationPrefix, meters, linear.DisciplineSettings.ElevationFormat);
			if (linear.DisciplineSettings.ReportBothReferences)
			{
				// The second reference is TopOutside only when the primary is BottomOutside; every
				// other primary reports BottomOutside as the extra line.
				var other = linear.DisciplineSettings.ElevationReference == ElevationReferenceMode.BottomOutside ? ElevationReferenceMode.TopOutside : ElevationReferenceMode.BottomOutside;
				double otherMeters = ElevationValueMeters(linear, fraction, datumZFeet, other);
				string prefix = other == ElevationReferenceMode.TopOutside ? "TOD" : "BOD";
				text += "\n" + EvraVio.CYROREX.Model.SmartAnnotation.ElevationMath.Format(prefix, otherMeters, linear.DisciplineSettings.ElevationFormat);
			}
			return text;
		}

	private double ElevationValueMeters(CollectedLinear linear, double fraction, double datumZFeet, ElevationReferenceMode reference)
	{
		// Centerline Z interpolated at the fraction, relative to the datum.
		double centerline = (linear.StartZFeet + (linear.EndZFeet - linear.StartZFeet) * fraction - datumZFeet) * FeetToMeters;
		double h = linear.SectionHeightFeet * FeetToMeters;
		double wall = linear.WallThicknessFeet * FeetToMeters;
		// Wall thickness feeds only the Invert case, and insulation only the outside cases;
		// insulation stays zero unless the discipline includes it.
		double insulation = linear.DisciplineSettings.ElevationIncludesInsulation ? linear.InsulationFeet * FeetToMeters : 0.0;
		switch (reference)
		{
			case ElevationReferenceMode.Invert:
				return EvraVio.CYROREX.Model.SmartAnnotation.ElevationMath.Invert(centerline, h, wall);
			case ElevationReferenceMode.TopOutside:
				return EvraVio.CYROREX.Model.SmartAnnotation.ElevationMath.TopOutside(centerline, h, insulation);
			case ElevationReferenceMode.BottomOutside:
				return EvraVio.CYROREX.Model.SmartAnnotation.ElevationMath.BottomOutside(centerline, h, insulation);
			// Centerline and any unlisted mode both return the plain centerline value.
			default:
				return EvraVio.CYROREX.Model.SmartAnnotation.ElevationMath.Centerline(centerline);
		}
	}

	private void AddSlopeRequest(LogicalRun run, CollectedLinear representative, SmartAnnotationSettings settings, TagExtentMeasurer measurer, HashSet<string> doneOwnerKeys, List<AnnotationRequest> requests, Dictionary<string, CreationOrder> ordersByKey, ViewAnnotationPlan viewPlan, View view)
	{
		if (!representative.DisciplineSettings.SlopeTagsEnabled)
		{
			return;
		}
		// Geometric slope wins; the slope parameter is the fallback. Flat runs get no slope tag.
		double length = representative.Element.Location is LocationCurve curve ? curve.Curve.Length : 0;
		double geometric = SlopeMath.FromPoints(representative.StartZFeet, representative.EndZFeet, length);
		// The slope parameter is consulted only when the geometric slope is not positive.
		double slope = geometric > 0 ? geometric : representative.ParameterSlope;
		if (slope <= 0)
		{
			return;
		}
		string ownerKey = representative.UniqueId + ":slope";
		if (doneOwnerKeys.Contains(ownerKey))
		{
			return;
		}
		// The discipline's Ratio format selects the ratio form; every other format passes false.
		string text = EvraVio.CYROREX.Model.SmartAnnotation.SlopeMath.Format(slope, representative.DisciplineSettings.SlopeFormat == SlopeFormat.Ratio);
		double height;
		double width;
			if (!string.IsNullOrEmpty(representative.DisciplineSettings.SlopeTagTypeUniqueId))
			{
				(width, height) = measurer.MeasureTag(representative.Element, representative.DisciplineSettings.SlopeTagTypeUniqueId!, text.Length);
			}
			else
			{
				(width, height) = measurer.MeasureText(text);
			}
		// Align to the run, centred just beside it.
		double angle = run.AngleAtFraction(0.5);
		var mid = run.PointAtFraction(0.5);
		double nx = -Math.Sin(angle);
		double ny = Math.Cos(angle);
		double offset = height / 2.0 + 1.5;
		// The request is marked fixed and carries the run angle as its rotation.
		requests.Add(new AnnotationRequest
		{
			Key = ownerKey,
			ElementKey = representative.UniqueId,
			Priority = AnnotationPriority.FixedElevation,
			Anchor = new Point2D(mid.X + nx * offset, mid.Y + ny * offset),
			WidthMm = width,
			HeightMm = height,
			Text = text,
			FixedPosition = true,
			RotationRadians = angle
		});
		// RotationRadians on the order later keeps the slope annotation rotated and marks it as
		// not movable in the overlap pass.
		ordersByKey[ownerKey] = new CreationOrder { Kind = OrderKind.SlopeTag, HostUniqueId = representative.UniqueId, HostHash = HashOf(representative.Element, view), Text = text, TagTypeUniqueId = representative.DisciplineSettings.SlopeTagTypeUniqueId ?? "", HostElement = representative.Element, RotationRadians = angle };
	}

	/// <summary>A sane model-space target for a spot elevation: a face covering the anchor near the run's vertical level.</summary>
	private (Reference reference, XYZ point)? SpotTarget(CollectedLinear linear, Point2D anchorPaper, double fraction, SheetSpaceMapper mapper)
	{
		try
		{
			// A run repeats the same member for every anchor, so its faces are fetched once per
			// view.
			if (!spotFaceCache.TryGetValue(linear.UniqueId, out var faces))
			{
				spotFaceCache[linear.UniqueId] = faces = EvraVio.CYROREX.Revit.Commands.SpotAnnotations.SpotGeometryHelper.GetAllReferencedFaces(linear.Element);
			}
			// A member without referenceable faces gets no spot, and the caller falls back to
			// merged or plain text.
			if (faces.Count == 0)
			{
				return null;
			}
			var target = mapper.ToModel(anchorPaper);
			// The target Z is the centerline at the fraction, moved down half the section height
			// for Invert and BottomOutside and up for TopOutside.
			double runZ = linear.StartZFeet + (linear.EndZFeet - linear.StartZFeet) * fraction;
			double href = linear.SectionHeightFeet / 2.0;
			switch (linear.DisciplineSettings.ElevationReference)
			{
				case ElevationReferenceMode.Invert:
				case ElevationReferenceMode.BottomOutside:
					runZ -= href;
					break;
				case ElevationReferenceMode.TopOutside:
					runZ += href;
					break;
			}
			var wanted = new XYZ(target.X, target.Y, runZ);
			Face? best = null;
			XYZ? bestPoint = null;
			double bestDistance = double.MaxValue;
			// Each face projects the wanted point onto itself, and the face whose projection lands
			// closest wins.
			foreach (var face in faces)
			{
				var point = Commands.SpotAnnotations.SpotGeometryHelper.GetPointOnFace(face, wanted);
				double distance = point.DistanceTo(wanted);
				if (distance < bestDistance)
				{
					bestDistance = distance;
					best = face;
					bestPoint = point;
				}
			}
			// A result is returned only when the winning face has a reference, since the spot
			// elevation needs one.
			return best?.Reference != null && bestPoint != null ? (best.Reference, bestPoint) : null;
		}
		catch (Exception)
		{
			return null;
		}
	}

	private readonly Dictionary<string, List<Face>> spotFaceCache = new Dictionary<string, List<Face>>();

	private void AddReviewChecks(LogicalRun run, CollectedLinear representative, ViewAnnotationPlan viewPlan)
	{
		double length = representative.Element.Location is LocationCurve curve ? curve.Curve.Length : 0;
		double geometric = SlopeMath.FromPoints(representative.StartZFeet, representative.EndZFeet, length);
		// Mismatch is checked only when a slope parameter is set, with a tolerance of 0.05.
		if (representative.ParameterSlope > 0 && SlopeMath.IsMismatch(geometric, representative.ParameterSlope, 0.05))
		{
			viewPlan.Review.Add(new ReviewEntry(representative.UniqueId, ReviewIssueKind.SlopeMismatch, $"Geometric slope {EvraVio.CYROREX.Model.SmartAnnotation.SlopeMath.Format(geometric, false)} disagrees with the slope parameter {EvraVio.CYROREX.Model.SmartAnnotation.SlopeMath.Format(representative.ParameterSlope, false)}."));
		}
		// Gravity drainage should not run flat.
		if (representative.DisciplineSettings.ElevationReference == ElevationReferenceMode.Invert &&
			geometric <= 0 && representative.ParameterSlope <= 0 &&
			!representative.IsVertical)
		{
			viewPlan.Review.Add(new ReviewEntry(representative.UniqueId, ReviewIssueKind.FlatOrPonding, $"Flat gravity-drainage run ({representative.SizeText} {representative.SystemText}) — no fall."));
		}
		if (representative.DisciplineSettings.FlowArrowsEnabled && !representative.FlowDefined)
		{
			viewPlan.Review.Add(new ReviewEntry(representative.UniqueId, ReviewIssueKind.UndefinedFlow, $"Flow direction undefined on {representative.SizeText} {representative.SystemText}; flow arrow skipped."));
		}
	}

	/// <summary>
	/// Linear scan with a strict comparison, so the first closest level wins.
	/// </summary>
	private string NearestLevelName(List<Level> levels, double zFeet)
	{
		Level? best = null;
		double bestDistance = double.MaxValue;
		foreach (var level in levels)
		{
			double distance = Math.Abs(level.Elevation - zFeet);
			if (distance < bestDistance)
			{
				bestDistance = distance;
				best = level;
			}
		}
		// An empty level list yields the literal "level".
		return best?.Name ?? "level";
	}

	/// <summary>Measurement datum as a Revit elevation in feet (Shared Site origin or a chosen level).</summary>
	private double DatumZFeet(Document doc, SmartAnnotationSettings settings)
	{
		try
		{
			if (settings.DatumMode == ElevationDatumMode.SurveyPoint)
				{
					// The shared-site position of the internal origin gives its shared elevation,
					// and negating it gives survey zero as an internal Z. With the origin at
					// shared 100 ft, the datum is -100 and a member at 10 ft reports 110 ft.
					var position = doc.ActiveProjectLocation.GetProjectPosition(XYZ.Zero);
					return position != null ? -position.Elevation : 0.0;
				}
				if (settings.DatumMode == ElevationDatumMode.Level && !string.IsNullOrEmpty(settings.DatumLevelUniqueId))
				{
					// An unset or missing datum level falls back to 0, which is the internal
					// origin.
					return (doc.GetElement(settings.DatumLevelUniqueId) as Level)?.Elevation ?? 0.0;
				}
				return 0.0;
			}
			catch (Exception)
			{
				// Any failure reading the datum also falls back to 0.
				return 0.0;
			}
		}

	// --- Creation (one transaction; silent delete of outdated owned items) ------

	private void CreateAnnotations(Document doc, View view, SheetSpaceMapper mapper, SmartAnnotationSettings settings, List<CollectedLinear> linears, ViewAnnotationPlan viewPlan)
	{
		// Every text-note fallback uses the document's default text note type.
		var textTypeId = doc.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);
		using (var transaction = TransactionUtilities.SetFailureHandling(new Transaction(doc, "Smart Annotate")))
		{
			transaction.Start();
			// Outdated annotations are deleted first, in the same transaction; a failed delete is
			// ignored.
			foreach (var id in viewPlan.ToDelete)
			{
				try
				{
					doc.Delete(id);
				}
				catch (Exception) { }
			}
			// Records each new element with its planned paper size and whether the overlap pass
			// may move it.
			var created = new List<(ElementId Id, bool Movable, double WidthMm, double HeightMm)>();
			foreach (var order in viewPlan.Orders)
			{
				try
				{
					Element element;
					// Spots, slope tags and tags each fall back to a text note when they lack a
					// host, a type or a reference.
					switch (order.Kind)
					{
						case OrderKind.SpotElevation:
							element = CreateSpot(doc, view, mapper, textTypeId, order);
							break;
						case OrderKind.SlopeTag:
							element = !string.IsNullOrEmpty(order.TagTypeUniqueId) && order.HostElement != null
								? CreateSlopeTag(doc, view, mapper, textTypeId, order)
								: CreateNote(doc, view, mapper, textTypeId, order);
							break;
						case OrderKind.Note:
							element = CreateNote(doc, view, mapper, textTypeId, order);
							break;
						default:
							element = order.HostElement != null
								? CreateTag(doc, view, mapper, textTypeId, order)
								: CreateNote(doc, view, mapper, textTypeId, order);
							break;
					}
					if (element != null)
					{
						// Writes the owner key, host uid and host hash that CollectOwned and
						// HashOf compare on the next run.
						SmartAnnotationOwnership.Mark(element, order.Plan.Request.Key, order.HostUniqueId, order.HostHash);
						// Rotated annotations and spot dimensions are excluded from nudging.
						bool movable = order.RotationRadians == 0 && element is not SpotDimension;
						created.Add((element.Id, movable, order.Plan.TagRect.Width, order.Plan.TagRect.Height));
					}
				}
				catch (Exception ex)
				{
					// A creation failure becomes a NotPlaced review entry, with newlines
					// flattened, and the loop moves on.
					viewPlan.Review.Add(new ReviewEntry(order.HostUniqueId, ReviewIssueKind.NotPlaced, $"\"{order.Text.Replace('\n', ' ')}\" failed to create: {ex.Message}"));
				}
			}
			// Runs inside the open transaction so regeneration sees the new elements.
			ResolveResidualOverlaps(doc, view, mapper, created, viewPlan);
			if (settings.ElevationOutputMode == ElevationOutputMode.SharedParameterTags)
			{
				// Parameter values are written only in SharedParameterTags mode.
				WriteSharedParameters(settings, linears, viewPlan);
			}
			transaction.Commit();
		}
	}

	private Element CreateTag(Document doc, View view, SheetSpaceMapper mapper, ElementId textTypeId, CreationOrder order)
	{
		var planned = order.Plan;
		// The tag head is placed at the centre of the planned rectangle.
		var head = mapper.ToModel(planned.TagRect.Center);
		var tagType = string.IsNullOrEmpty(order.TagTypeUniqueId) ? null : doc.GetElement(order.TagTypeUniqueId);
		IndependentTag? tag;
		try
		{
			// With a tag type the tag is created with that type; otherwise it is added by
			// category.
			tag = tagType != null
				? IndependentTag.Create(doc, tagType.Id, view.Id, new Reference(order.HostElement), planned.HasLeader, TagOrientation.Horizontal, head)
				: IndependentTag.Create(doc, view.Id, new Reference(order.HostElement), planned.HasLeader, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, head);
		}
		catch (Exception)
		{
			// When tag creation throws, the order becomes a text note instead.
			return CreateNote(doc, view, mapper, textTypeId, order);
		}
		tag.TagHeadPosition = head;
		if (planned.HasLeader)
		{
			try
			{
				// Each leader setting is attempted on its own, so a failure leaves the tag with
				// defaults rather than removing it.
				tag.LeaderEndCondition = LeaderEndCondition.Attached;
			}
			catch (Exception) { }
			if (!planned.LeaderStraight)
			{
				try
				{
					// One planned elbow is applied to every tagged reference.
					var elbow = mapper.ToModel(planned.LeaderElbow);
					foreach (var reference in tag.GetTaggedReferences())
					{
						tag.SetLeaderElbow(reference, elbow);
					}
				}
				catch (Exception) { }
			}
		}
		return tag;
	}

	private Element CreateSlopeTag(Document doc, View view, SheetSpaceMapper mapper, ElementId textTypeId, CreationOrder order)
	{
		try
		{
			var tagType = doc.GetElement(order.TagTypeUniqueId);
			if (tagType == null)
			{
				return CreateNote(doc, view, mapper, textTypeId, order);
			}
			var point = mapper.ToModel(order.Plan.TagRect.Center);
			var tag = IndependentTag.Create(doc, tagType.Id, view.Id, new Reference(order.HostElement), false, TagOrientation.Horizontal, point);
			tag.TagHeadPosition = point;
			// Rotated to follow the sloped run.
			try
			{
				// The orientation switches to any model direction so the rotation angle can be
				// applied; if either call throws, the tag stays horizontal.
				tag.TagOrientation = TagOrientation.AnyModelDirection;
				tag.RotationAngle = order.RotationRadians;
			}
			catch (Exception) { }
			return tag;
		}
		catch (Exception)
		{
			return CreateNote(doc, view, mapper, textTypeId, order);
		}
	}

	private Element CreateSpot(Document doc, View view, SheetSpaceMapper mapper, ElementId textTypeId, CreationOrder order)
	{
		// A spot without a face reference or origin becomes a text note.
		if (order.SpotReference == null || order.SpotOrigin == null)
		{
			return CreateNote(doc, view, mapper, textTypeId, order);
		}
		try
		{
			var planned = order.Plan;
			// For a straight leader the bend point is the midpoint of the anchor and the landing:
			// anchor (0, 0) and landing (10, 4) give (5, 2).
			var leaderEnd = planned.LeaderStraight
				? new Point2D((planned.Request.Anchor.X + planned.LeaderLanding.X) / 2.0, (planned.Request.Anchor.Y + planned.LeaderLanding.Y) / 2.0)
				: planned.LeaderElbow;
			// In plan views the leader points keep the spot origin's elevation.
			var lineEnd = ModelAt(view, mapper, leaderEnd, order.SpotOrigin.Z);
			var textPoint = ModelAt(view, mapper, planned.LeaderLanding, order.SpotOrigin.Z);
			// The spot origin is also passed as the reference point; the leader flag comes from
			// the plan.
			var spot = doc.Create.NewSpotElevation(view, order.SpotReference, order.SpotOrigin, lineEnd, textPoint, order.SpotOrigin, planned.HasLeader);
			if (spot == null)
			{
				return CreateNote(doc, view, mapper, textTypeId, order);
			}
			if (!string.IsNullOrEmpty(order.SpotTypeUniqueId))
			{
				try
				{
					var spotType = doc.GetElement(order.SpotTypeUniqueId);
					// The type is changed only when a configured type exists and differs; failures
					// keep the default type.
					if (spotType != null && spot.GetTypeId() != spotType.Id)
					{
						spot.ChangeTypeId(spotType.Id);
					}
				}
				catch (Exception) { }
			}
			return spot;
		}
		catch (Exception)
		{
			return CreateNote(doc, view, mapper, textTypeId, order);
		}
	}

	/// <summary>
	/// In plan views the point takes the given Z so leader points share the spot's elevation; other
	/// views use the mapped point as is.
	/// </summary>
	private XYZ ModelAt(View view, SheetSpaceMapper mapper, Point2D paper, double zFeet)
	{
		var point = mapper.ToModel(paper);
		if (view is ViewPlan)
		{
			return new XYZ(point.X, point.Y, zFeet);
		}
		return point;
	}

	/// <summary>Final pass: newly created annotations that still overlap get nudged apart.</summary>
	private void ResolveResidualOverlaps(Document doc, View view, SheetSpaceMapper mapper, List<(ElementId Id, bool Movable, double WidthMm, double HeightMm)> created, ViewAnnotationPlan viewPlan)
	{
		// Fewer than two annotations cannot overlap.
		if (created.Count < 2)
		{
			return;
		}
		bool remaining = false;
		try
		{
			// At most 10 passes. Each regenerates first so positions reflect the previous pass's
			// moves.
			for (int iteration = 0; iteration < 10; iteration++)
			{
				doc.Regenerate();
				var bodies = new List<(ElementId Id, bool Movable, Rect2D Rect)>();
				foreach (var item in created)
				{
					// A null rectangle, for unmovable text notes or other element types, leaves
					// that element out of the comparison.
					var rect = TextBodyRect(doc, view, mapper, item.Id, item.Movable, item.WidthMm, item.HeightMm);
					if (rect != null)
					{
						bodies.Add((item.Id, item.Movable, rect.Value));
					}
				}
				// Sorted by top edge, highest first, with element id as a tie-break, so passes run
				// in a repeatable order.
				bodies.Sort((a, b) => b.Rect.MaxY.CompareTo(a.Rect.MaxY) is var cmp && cmp != 0 ? cmp : a.Id.Value.CompareTo(b.Id.Value));
				bool moved = false;
				remaining = false;
				// An element moved in this pass is not compared again until the next pass.
				var alreadyMoved = new HashSet<long>();
				for (int i = 0; i < bodies.Count; i++)
				{
					for (int j = i + 1; j < bodies.Count; j++)
					{
						if (alreadyMoved.Contains(bodies[j].Id.Value) || alreadyMoved.Contains(bodies[i].Id.Value))
						{
							continue;
						}
						// Inflating both rectangles by 0.5 also treats bodies closer than 1 apart
						// as overlapping.
						var a = bodies[i].Rect.Inflate(0.5);
						var b = bodies[j].Rect.Inflate(0.5);
						if (!a.Intersects(b))
						{
							continue;
						}
						// Only the lower body j is ever moved; an unmovable j leaves the overlap
						// and sets the review flag.
						if (!bodies[j].Movable)
						{
							remaining = true;
							continue;
						}
						// Moves j down until its top is 1 below i's bottom. If i spans Y 20..30
						// and j spans 15..25, the gap is 25 - 20 + 1 = 6, and j moves to 9..19.
						double gap = bodies[j].Rect.MaxY - bodies[i].Rect.MinY + 1.0;
						if (gap <= 0)
						{
							continue;
						}
						var unit = new List<ElementId> { bodies[j].Id };
						// The move runs opposite to the view's up direction by the gap converted
						// to model feet.
						ShiftPreservingLeaders(doc, unit, view.UpDirection.Multiply(-mapper.LengthToModelFeet(gap)));
						alreadyMoved.Add(bodies[j].Id.Value);
						moved = true;
					}
				}
				if (!moved)
				{
					break;
				}
				// Still moving on the last pass means overlaps may remain.
				if (iteration == 9)
				{
					remaining = true;
				}
			}
		}
		catch (Exception) { }
		if (remaining)
		{
			// One summary entry with an empty element key, added only when overlaps were detected
			// as remaining.
			viewPlan.Review.Add(new ReviewEntry("", ReviewIssueKind.BestEffortPlacement, "Some annotations still overlap after the automatic tidy passes; adjust them manually."));
		}
	}

	/// <summary>Approximate in-view body rectangle for the final overlap pass.</summary>
	private Rect2D? TextBodyRect(Document doc, View view, SheetSpaceMapper mapper, ElementId id, bool movable, double widthMm, double heightMm)
	{
		try
		{
			var element = doc.GetElement(id);
			if (element is IndependentTag tag)
			{
				// Tags and spots are boxed at the planned size around their head or text position.
				return Rect2D.FromCenter(mapper.ToPaper(tag.TagHeadPosition), widthMm, heightMm);
			}
			if (element is SpotDimension spot)
			{
				return Rect2D.FromCenter(mapper.ToPaper(spot.TextPosition), widthMm, heightMm);
			}
			// Unmovable text notes yield null and are skipped by the overlap pass.
			if (element is TextNote note && movable)
			{
				// Text notes are placed by their top-left corner.
				var anchor = mapper.ToPaper(note.Coord);
				// The box extends right and down from the note's top-left coordinate.
				return new Rect2D(anchor.X, anchor.Y - heightMm, anchor.X + widthMm, anchor.Y);
			}
		}
		catch (Exception) { }
		return null;
	}

	/// <summary>Moves annotations, shifting leader elbows with them while leader ends stay where they were.</summary>
	private void ShiftPreservingLeaders(Document doc, List<ElementId> unit, XYZ shift)
	{
		// Elbows and leader ends are captured before the move so they can be restored relative to
		// it.
		var elbowSaves = new List<(IndependentTag Tag, Reference Reference, XYZ Elbow)>();
		var noteSaves = new List<(Leader Leader, XYZ End, XYZ? Elbow)>();
		foreach (var id in unit)
		{
			var element = doc.GetElement(id);
			if (element is IndependentTag tag)
			{
				try
				{
					foreach (var reference in tag.GetTaggedReferences())
					{
						if (tag.HasLeaderElbow(reference))
						{
							elbowSaves.Add((tag, reference, tag.GetLeaderElbow(reference)));
						}
					}
				}
				catch (Exception) { }
			}
			else if (element is TextNote note)
			{
				try
				{
					foreach (var leader in note.GetLeaders())
					{
						XYZ? elbow = null;
						try
						{
							elbow = leader.Elbow;
						}
						catch (Exception) { }
						noteSaves.Add((leader, leader.End, elbow));
					}
				}
				catch (Exception) { }
			}
		}
		// Moves every element in the unit by the same vector.
		ElementTransformUtils.MoveElements(doc, unit, shift);
		foreach (var save in elbowSaves)
		{
			try
			{
				// Tag elbows move with the tag by the same shift.
				save.Tag.SetLeaderElbow(save.Reference, save.Elbow + shift);
			}
			catch (Exception) { }
		}
		foreach (var save in noteSaves)
		{
			try
			{
				// Note leader ends go back to their old points so they still point at the host,
				// while their elbows move with the note.
				save.Leader.End = save.End;
				if (save.Elbow != null)
				{
					save.Leader.Elbow = save.Elbow + shift;
				}
			}
			catch (Exception) { }
		}
	}

	private Element CreateNote(Document doc, View view, SheetSpaceMapper mapper, ElementId textTypeId, CreationOrder order)
	{
		var planned = order.Plan;
		var text = order.Text;
		// Rotated text is created centred on the rectangle centre using the slope rotation.
		if (order.RotationRadians != 0)
		{
			// Rotated (slope) text is centred on the point.
			var options = new TextNoteOptions(textTypeId)
			{
				Rotation = order.RotationRadians,
				HorizontalAlignment = HorizontalTextAlignment.Center,
				KeepRotatedTextReadable = true
			};
			return TextNote.Create(doc, view.Id, mapper.ToModel(planned.TagRect.Center), text, options);
		}
		// Unrotated notes are placed by the top-left corner (MinX, MaxY) of the planned rectangle.
		var xyz = mapper.ToModel(new Point2D(planned.TagRect.MinX, planned.TagRect.MaxY));
		var note = TextNote.Create(doc, view.Id, xyz, text, textTypeId);
		if (planned.HasLeader)
		{
			try
			{
				// A host anchor left of or at the note's centre gets a left leader; otherwise the
				// leader goes on the right.
				bool leaderLeft = planned.Request.Anchor.X <= planned.TagRect.Center.X;
				var leader = note.AddLeader(leaderLeft ? TextNoteLeaderTypes.TNLT_STRAIGHT_L : TextNoteLeaderTypes.TNLT_STRAIGHT_R);
				// The leader end is set to the host anchor point.
				leader.End = mapper.ToModel(planned.Request.Anchor);
				if (!planned.LeaderStraight)
				{
					try
					{
						leader.Elbow = mapper.ToModel(planned.LeaderElbow);
					}
					catch (Exception) { }
				}
			}
			catch (Exception) { }
		}
		return note;
	}

	private void WriteSharedParameters(SmartAnnotationSettings settings, List<CollectedLinear> linears, ViewAnnotationPlan viewPlan)
	{
		foreach (var linear in linears)
		{
			try
			{
				// Written values use a zero datum regardless of the settings, so they are relative
				// to internal Z = 0, taken at the member midpoint.
				double datum = 0.0;
				// All four reference values are written; a blank parameter name skips that value,
				// and one member's failure does not stop the others.
				TrySetParameter(linear.Element, settings.SharedParamCenterline, ElevationValueMeters(linear, 0.5, datum, ElevationReferenceMode.Centerline));
				TrySetParameter(linear.Element, settings.SharedParamInvert, ElevationValueMeters(linear, 0.5, datum, ElevationReferenceMode.Invert));
				TrySetParameter(linear.Element, settings.SharedParamBottom, ElevationValueMeters(linear, 0.5, datum, ElevationReferenceMode.BottomOutside));
				TrySetParameter(linear.Element, settings.SharedParamTop, ElevationValueMeters(linear, 0.5, datum, ElevationReferenceMode.TopOutside));
			}
			catch (Exception) { }
		}
	}

	private void TrySetParameter(Element element, string parameterName, double valueMeters)
	{
		if (string.IsNullOrEmpty(parameterName))
		{
			return;
		}
		var parameter = element.LookupParameter(parameterName);
		if (parameter == null || parameter.IsReadOnly)
		{
			return;
		}
		if (parameter.StorageType == StorageType.Double)
		{
			// Double parameters take internal feet, so meters are divided back: 3.048 m is stored
			// as 10.
			parameter.Set(valueMeters / FeetToMeters);
		}
		else if (parameter.StorageType == StorageType.String)
		{
			// String parameters get a signed three-decimal text, such as "+3.048" or "-0.250";
			// other storage types are left untouched.
			parameter.Set(valueMeters.ToString("+0.000;-0.000"));
		}
	}

	private void WriteLogs(View view, ViewAnnotationPlan viewPlan)
	{
		// Orders placed cleanly and best-effort placements are counted separately and added
		// together for the headline.
		int placed = viewPlan.Orders.Count(o => o.Plan.Outcome == PlacementOutcome.Placed);
		int conflicted = viewPlan.Orders.Count(o => o.Plan.Outcome == PlacementOutcome.PlacedBestEffort);
		var notes = new List<string>();
		if (conflicted > 0)
		{
			notes.Add($"{conflicted} annotation(s) placed best-effort — see the review entries.");
		}
		if (viewPlan.KeptExisting > 0)
		{
			notes.Add($"{viewPlan.KeptExisting} unchanged annotation(s) kept in place.");
		}
		if (viewPlan.ToDelete.Count > 0)
		{
			notes.Add($"{viewPlan.ToDelete.Count} outdated plugin annotation(s) removed.");
		}
		// The view summary is a Warning whenever there are best-effort placements or review
		// entries.
		CYROREXLogger.Log(new TaskLog
		{
			ElementAction = ElementAction.SmartAnnotationsCreated,
			Status = conflicted > 0 || viewPlan.Review.Count > 0 ? Status.Warning : Status.Success,
			ElementName = view.Name,
			ElementId = view.Id.ToString(),
			Notes = $"Placed {placed + conflicted} annotation(s). {string.Join(" ", notes)}".Trim()
		});
		// Review issues as per-element entries, grouped by kind; large groups are summarised.
		foreach (var group in viewPlan.Review.GroupBy(r => r.Kind))
		{
			// Each issue kind logs at most 15 entries. With 20 entries, 15 are logged and one line
			// reports "...and 5 more".
			int shown = 0;
			int total = 0;
			foreach (var review in group)
			{
				total++;
				if (shown >= 15)
				{
					continue;
				}
				shown++;
				string hostId = "";
				try
				{
					// The review's unique id is resolved to an element id for the log; empty or
					// unknown keys give an empty id.
					hostId = RevitState.Document.GetElement(review.ElementKey) is Element hostElement ? hostElement.Id.ToString() : "";
				}
				catch (Exception) { }
				CYROREXLogger.Log(new TaskLog
				{
					ElementAction = ElementAction.SmartAnnotationsCreated,
					Status = Status.Warning,
					ElementName = review.Kind.ToString(),
					ElementId = hostId,
					Notes = review.Message
				});
			}
			if (total > shown)
			{
				CYROREXLogger.Log(new TaskLog
				{
					ElementAction = ElementAction.SmartAnnotationsCreated,
					Status = Status.Warning,
					ElementName = group.Key.ToString(),
					ElementId = "",
					Notes = $"...and {total - shown} more element(s) with the same issue in view '{view.Name}'."
				});
			}
		}
	}

	public IEnumerable<EvraVio.CYROREX.Core.CommandQueue.ThreadRouter> ExecuteWithViewSwitching(ISDWTaskSettings taskSettings, List<CYROREXElementUnit> inputElementUnits, Action<int>? updateProgressBar, Action<List<CYROREXElementUnit>> onComplete, Action<Exception> onError)
	{
		// Nothing runs until the caller first advances the enumeration; it then resumes after this
		// yield of Main to run the command.
		yield return EvraVio.CYROREX.Core.CommandQueue.ThreadRouter.Main;
		List<CYROREXElementUnit>? result = null;
		Exception? error = null;
		try
		{
			// Exceptions are captured and passed to onError rather than thrown through the
			// iterator; a null result becomes an empty list for onComplete.
			result = Execute(taskSettings, inputElementUnits, updateProgressBar);
		}
		catch (Exception ex)
		{
			error = ex;
		}
		if (error != null)
		{
			onError(error);
		}
		else
		{
			onComplete(result ?? new List<CYROREXElementUnit>());
		}
	}
}
