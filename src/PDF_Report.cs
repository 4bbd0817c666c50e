/*
 * Builds a multi-page patient report as a QuestPDF document from a PatientReportModel, taking its
 * fixed text and fallback messages from a Unity localization string table. Compose lays out one
 * error page when the model is null. Otherwise it lays out four pages in order: a patient summary
 * with an overview graph, two reaching pages with two graphs each, and a tremor page. Each page
 * passes its body to a page method, which reuses the shared title, key-value section and graph-box
 * builders and the shared style constants, and every page gets the same footer. Missing strings
 * fall back to literal defaults, and missing images fall back to italic placeholder text.
 */
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure; 
using System.Collections.Generic;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

public class PDF_Report : QuestPDF.Infrastructure.IDocument
{
    /// <summary>
    /// Report data read by every page method; when it is null, Compose renders only the error page
    /// and none of the page methods run.
    /// </summary>
    private readonly PatientReportModel _model;
    /// <summary>
    /// Resolved once in the constructor; the null-model message and every localized graph
    /// placeholder are read from it while composing.
    /// </summary>
    private StringTable _stringTable;

    /// <summary>
    /// Shared layout values in points; changing one restyles every section and graph box, and this
    /// border color also colors the footer page number.
    /// </summary>
    private static readonly Color SectionBorderColor = Colors.Grey.Medium;
    private static readonly float SectionBorderSize = 0.5f;
    private static readonly Color SectionTitleColor = Colors.Grey.Darken2;
    private static readonly float SectionTitleFontSize = 9f; 
    private static readonly float LabelFontSize = 9f;        
    private static readonly float ValueFontSize = 9f;        
    private static readonly float SectionPadding = 10f;     
    private static readonly float InterSectionSpacing = 15f; 
    private static readonly float IntraSectionSpacing = 5f;  
    private static readonly float TitleToBoxSpacing = 2f;    
    /// <summary>
    /// Fixed outer height of every graph box; with SectionPadding of 10 on each side, the image has
    /// about 280 points of height to fit into.
    /// </summary>
    private static readonly float GraphBoxHeight = 300f; 
    private static readonly float DescriptionToBoxSpacing = 5f; 

    public PDF_Report(PatientReportModel model)
    {
        _model = model;
        // A null locale makes GetTable use the currently selected locale, so the report language
        // is whichever one is active when this object is constructed.
        _stringTable = LocalizationSettings.StringDatabase.GetTable("BimeoLanguagesTable", null); 
    }

    public DocumentMetadata GetMetadata() => DocumentMetadata.Default;
    public DocumentSettings GetSettings() => DocumentSettings.Default;

    public void Compose(IDocumentContainer container)
    {
        // Guard so that no page method runs against a null model, since they read its members
        // without checks; a single page shows the localized error text instead.
        if (_model == null)
        {
            container.Page(page => {
                page.Margin(50);
                page.DefaultTextStyle(style => style.FontFamily("Roboto").FontSize(12));
                page.Content().Text(_stringTable.GetEntry("Report_Error_Report_Model_Null").GetLocalizedString()); 
            });
            return;
        }

        // Each page repeats the same font, margins and footer; the footer sits in the page's
        // footer slot, so it also appears on any overflow page that content spills onto.
        container.Page(page =>
        {
            page.DefaultTextStyle(style => style.FontFamily("Roboto"));
            page.MarginHorizontal(40);
            page.MarginVertical(25);

            page.Content().Element(ComposePage1Content);
            page.Footer().Element(ComposeFooter);
        });

        container.Page(page =>
        {
            page.DefaultTextStyle(style => style.FontFamily("Roboto"));
            page.MarginHorizontal(40);
            page.MarginVertical(25);

            page.Content().Element(ComposePage2ReachingContent);
            page.Footer().Element(ComposeFooter);
        });

        container.Page(page =>
        {
            page.DefaultTextStyle(style => style.FontFamily("Roboto"));
            page.MarginHorizontal(40);
            page.MarginVertical(25);

            page.Content().Element(ComposePage3ReachingContent);
            page.Footer().Element(ComposeFooter);
        });

        container.Page(page =>
        {
            page.DefaultTextStyle(style => style.FontFamily("Roboto"));
            page.MarginHorizontal(40);
            page.MarginVertical(25);

            page.Content().Element(ComposePage4TremorContent);
            page.Footer().Element(ComposeFooter);
        });
    }

    void ComposePage1Content(IContainer container)
    {
        container.Column(column =>
        {
            // Empty item at least 150 points tall that pushes the title block down the first page.
            column.Item().MinHeight(150);
            column.Item().Row(row =>
            {
                // Title and institution share the row equally around a 20-point gap; the
                // institution column is right-aligned so its text sits against the right margin.
                row.RelativeItem(1).Text(_model.MainTitle ?? "Bimeo Report").FontSize(24).Bold();
                row.ConstantItem(20); 
                row.RelativeItem(1).AlignRight().Column(institutionCol =>
                {
                    institutionCol.Spacing(2);
                    institutionCol.Item().Text(_model.InstitutionName ?? "Institution Name").FontSize(10).AlignRight();
                });
            });
            column.Item().PaddingVertical(InterSectionSpacing);

            // Patient fields always appear in this order, and ComposeSectionWithKeyValuePairs
            // shows a null value as a dash.
            ComposeSectionWithKeyValuePairs(column, _model.PatientInfoTitle, new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(_model.NameLabel, _model.PatientName),
                new KeyValuePair<string, string>(_model.BirthDateLabel, _model.BirthDate),
                new KeyValuePair<string, string>(_model.InjuryTypeLabel, _model.InjuryType),
                new KeyValuePair<string, string>(_model.AffectedArmLabel, _model.AffectedArm)
            });
            column.Item().PaddingBottom(InterSectionSpacing);

            // The training section and its trailing spacing are skipped entirely when the list is
            // null or empty, so no empty bordered box appears.
            if (_model.TrainingAndReportInfo != null && _model.TrainingAndReportInfo.Count > 0)
            {
                ComposeSectionWithKeyValuePairs(column, _model.TrainingInfoTitle, _model.TrainingAndReportInfo);
                column.Item().PaddingBottom(InterSectionSpacing);
            }

            // ExtendVertical lets this item take the rest of the page, but ComposeGraphSection
            // fixes the box at GraphBoxHeight, so the box stays 300 points tall and any extra
            // space stays blank below it.
            column.Item().ExtendVertical().Element(graphContainer =>
                ComposeGraphSection(graphContainer, _model.OverviewTitle, _model.GraphImageBytes, GraphBoxHeight)
            );
        });
    }

    void ComposePage2ReachingContent(IContainer container)
    {
        container.PaddingVertical(10)
        .Column(pageColumn =>
        {
            pageColumn.Spacing(IntraSectionSpacing); 
            pageColumn.Item().PaddingBottom(25).Text(_model.ReachingAssessmentTitle ?? "Reaching assessment").FontSize(16).Bold().AlignLeft();
            
            // Descriptions fall back to literal labels, so ComposeIndividualGraphBox gets a
            // non-null caption; the caption is skipped only if the model supplies an empty string.
            string desc1 = _model.ReachingGraph1Description ?? "Graph 1 Data";
            string desc2 = _model.ReachingGraph2Description ?? "Graph 2 Data";

            // Two boxes of GraphBoxHeight, plus captions, spacing and the 25-point title gap, take
            // up most of the page between the 25-point vertical margins and the footer.
            pageColumn.Item().PaddingBottom(10).Element(cellContainer => 
                ComposeIndividualGraphBox(cellContainer, desc1, _model.ReachingGraphImage1, _stringTable.GetEntry("Report_Reaching_Graph_Not_Available_1").GetLocalizedString(), GraphBoxHeight, DescriptionToBoxSpacing)
            );
            
            pageColumn.Item().PaddingBottom(10).Element(cellContainer =>
                ComposeIndividualGraphBox(cellContainer, desc2, _model.ReachingGraphImage2, _stringTable.GetEntry("Report_Reaching_Graph_Not_Available_2").GetLocalizedString(), GraphBoxHeight, DescriptionToBoxSpacing)
            );
        });
    }

    void ComposePage3ReachingContent(IContainer container)
    {
        // Same layout as the second page but with graphs 3 and 4; the section title is repeated so
        // this page carries its own heading.
        container.PaddingVertical(10)
        .Column(pageColumn =>
        {
            pageColumn.Spacing(IntraSectionSpacing); 
            pageColumn.Item().PaddingBottom(25).Text(_model.ReachingAssessmentTitle ?? "Reaching assessment").FontSize(16).Bold().AlignLeft();
            
            string desc3 = _model.ReachingGraph3Description ?? "Graph 3 Data";
            string desc4 = _model.ReachingGraph4Description ?? "Graph 4 Data";

            pageColumn.Item().PaddingBottom(10).Element(cellContainer =>
                ComposeIndividualGraphBox(cellContainer, desc3, _model.ReachingGraphImage3, _stringTable.GetEntry("Report_Reaching_Graph_Not_Available_3").GetLocalizedString(), GraphBoxHeight, DescriptionToBoxSpacing)
            );
            
            pageColumn.Item().PaddingBottom(10).Element(cellContainer =>
                ComposeIndividualGraphBox(cellContainer, desc4, _model.ReachingGraphImage4, _stringTable.GetEntry("Report_Reaching_Graph_Not_Available_4").GetLocalizedString(), GraphBoxHeight, DescriptionToBoxSpacing)
            );
        });
    }
    
    void ComposePage4TremorContent(IContainer container)
    {
        container.PaddingVertical(10)
        .Column(column =>
        {
            column.Spacing(IntraSectionSpacing);
            column.Item().PaddingBottom(25).Text(_model.TremorAssessmentTitle ?? "Tremor assessment").FontSize(16).Bold().AlignLeft();
            column.Spacing(InterSectionSpacing);

            // The item is pinned to GraphBoxHeight and given an empty title, so
            // ComposeGraphSection draws only the box, with no section title above it.
            column.Item().Height(GraphBoxHeight).Element(graphContainer =>
                ComposeGraphSection(graphContainer, "", _model.TremorGraphImage, GraphBoxHeight)
            );
        });
    }

    /// <summary>
    /// Small grey caption placed 2 points above a bordered box; both the key-value sections and the
    /// graph sections use it.
    /// </summary>
    void ComposeSectionTitle(IContainer container, string title)
    {
        container.PaddingBottom(TitleToBoxSpacing)
                 .Text(title)
                 .FontSize(SectionTitleFontSize)
                 .FontColor(SectionTitleColor);
    }
    
    /// <summary>
    /// Adds two items to the caller's column, the title and the bordered box, so the caller
    /// controls the spacing after the section. Each pair becomes a row split 1:2; with a 450-point
    /// inner width, the label gets 150 points and the value 300. A null list yields an empty
    /// bordered box that holds only padding.
    /// </summary>
    void ComposeSectionWithKeyValuePairs(ColumnDescriptor column, string title, List<KeyValuePair<string, string>> items)
    {
        column.Item().Element(c => ComposeSectionTitle(c, title));
        column.Item()
              .Border(SectionBorderSize).BorderColor(SectionBorderColor)
              .Padding(SectionPadding)
              .Column(innerCol =>
              {
                  innerCol.Spacing(IntraSectionSpacing);
                  if (items != null)
                  {
                      foreach (var item in items)
                      {
                          innerCol.Item().Row(row =>
                          {
                              row.RelativeItem(1).Text(item.Key).FontSize(LabelFontSize).SemiBold();
                              row.RelativeItem(2).Text(item.Value ?? "-").FontSize(ValueFontSize);
                          });
                      }
                  }
              });
    }
    
    /// <summary>
    /// Unlike ComposeIndividualGraphBox, this method always uses the generic localized entry as the
    /// placeholder for a null or zero-length image, and it omits the title when the title is null
    /// or empty.
    /// </summary>
    void ComposeGraphSection(IContainer container, string title, byte[] graphImageBytes, float fixedHeight)
    {
        container.Column(column =>
        {
            if (!string.IsNullOrEmpty(title))
            {
                column.Item().Element(c => ComposeSectionTitle(c, title));
            }

            column.Item()
                  .Height(fixedHeight)
                  .Border(SectionBorderSize).BorderColor(SectionBorderColor)
                  .Padding(SectionPadding)
                  .Column(innerCol =>
                  {
                      if (graphImageBytes != null && graphImageBytes.Length > 0)
                      {
                          // FitArea scales the image to fit within the padded box while keeping
                          // its aspect ratio.
                          innerCol.Item().Image(graphImageBytes).FitArea();
                      }
                      else
                      {
                          innerCol.Item().AlignCenter().AlignMiddle()
                            .Text(_stringTable.GetEntry("Report_Graph_Not_Available").GetLocalizedString()).Italic();
                      }
                  });
        });
    }
    
    /// <summary>
    /// Caption-over-box variant whose placeholder text is supplied by the caller. The caption and
    /// the spacer under it are added only when the description is non-empty, so without a caption
    /// the box moves up by the caption height plus descriptionToBoxSpacing.
    /// </summary>
    void ComposeIndividualGraphBox(IContainer container, string description, byte[] imageBytes, string fallbackText, float boxHeight, float descriptionToBoxSpacing)
    {
        container.Column(col =>
        {
             if (!string.IsNullOrEmpty(description))
             {
                 col.Item().Text(description).FontSize(SectionTitleFontSize).FontColor(SectionTitleColor);
                 col.Item().Height(descriptionToBoxSpacing);
             }

             col.Item()
               .Height(boxHeight)
               .Border(SectionBorderSize).BorderColor(SectionBorderColor)
               .Padding(SectionPadding)
               .Column(innerCol =>
               {
                   if (imageBytes != null && imageBytes.Length > 0)
                   {
                       innerCol.Item().Image(imageBytes).FitArea();
                   }
                   else
                   {
                       innerCol.Item().AlignCenter().AlignMiddle().Text(fallbackText).Italic();
                   }
               });
        });
    }

    /// <summary>
    /// Three-part footer row: a 70-point left logo slot, a centered page number taking the
    /// remaining width, and a 90-point right logo slot. Each logo slot falls back to short plain
    /// text when its bytes are null or empty. Only the left logo is capped at 15 points tall; the
    /// right one fits whatever height the row gives it.
    /// </summary>
    void ComposeFooter(IContainer container)
    {
        container.PaddingTop(20).Row(row =>
        {
            var bimeoLogoContainer = row.ConstantItem(70).AlignLeft();
            if (_model.FooterBimeoLogoBytes != null && _model.FooterBimeoLogoBytes.Length > 0)
            {
                bimeoLogoContainer.MaxHeight(15).Image(_model.FooterBimeoLogoBytes).FitArea();
            }
            else
            {
                bimeoLogoContainer.Text("bimeo").FontSize(10);
            }
            row.RelativeItem(1).PaddingLeft(10).AlignCenter().AlignMiddle()
               .Text(text => {
                   // QuestPDF fills in CurrentPageNumber for each rendered page, so the numbering
                   // runs across all four page definitions.
                   text.CurrentPageNumber().FontSize(10).FontColor(SectionBorderColor); 
               });

            var ellevikLogoContainer = row.ConstantItem(90).AlignRight();
            if (_model.FooterEllevikLogoBytes != null && _model.FooterEllevikLogoBytes.Length > 0)
            {
                ellevikLogoContainer.Image(_model.FooterEllevikLogoBytes).FitArea();
            }
            else
            {
                ellevikLogoContainer.Text("ellevik").FontSize(10); 
            }
        });
    }
}
