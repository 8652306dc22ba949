/*
 * Colors a tech node's connecting lines and sizes its requirement border. Technology lines follow
 * isTechUnlocked and requirement lines follow isActiveRequirement; each is drawn in activeColor or
 * inActiveColor. A single requirement line is addressed by its requirement panel's index in
 * requirements. Start derives the unlocked flag from the current technology's state or from
 * ForceUnlocked before painting, then lights the requirement lines. The unlock and lock methods
 * set the flags and repaint only the matching group of lines.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars;
using Evlemex.OccupyMars.UI.ChangePanel;
using Evlemex.OccupyMars.TechTree;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class UILineController : MonoBehaviour
{
    [SerializeField] private List<UILineRenderer> lines;
    /// <summary>
    /// Indexed in parallel with requirements: line i belongs to requirement panel i.
    /// </summary>
    [SerializeField] public List<UILineRenderer> requirementLines;
    [SerializeField] public List<TechTreeRequirementPanel> requirements;

    [SerializeField] private Color inActiveColor;
    [SerializeField] private Color activeColor;
    [SerializeField] protected bool isTechUnlocked;
    [SerializeField] protected bool isActiveRequirement;
    [SerializeField] private TechTreeTechnology currentTech;
    [SerializeField] public List<UILineRenderer> borderReqLines;


    public Color ActiveColor
    {
        get => activeColor;
        set => activeColor = value;
    }

    public bool IsTechUnlocked
    {
        get => isTechUnlocked;
        set => isTechUnlocked = value;
    }

    public bool IsActiveRequirement
    {
        get => isActiveRequirement;
        set => isActiveRequirement = value;
    }

    public bool ForceUnlocked { get; set; }

    // Start is called before the first frame update
    void Start()
    {
        // RefreshActive must run first, because RefreshTechLines reads the flag it sets.
        this.RefreshActive();
        this.RefreshTechLines();
        this.RefreshReqLines();

        // A forced node lights every requirement line without checking requirement states.
        if (this.ForceUnlocked)
            this.ActivatedReqLinesIfReqCompletedForce();
        else
            this.ActivatedReqLinesIfReqCompleted();                     
    }

    public void TechnologyUnlocked()
    {
        this.isTechUnlocked = true;
        // Only the technology lines are repainted; requirement lines keep their color.
        this.RefreshTechLines();
    }
    
    public void TechnologyUnlockedNoReq()
    {
        this.isActiveRequirement = true;
        this.isTechUnlocked = true;

        // Only the requirement lines are repainted here, even though both flags change.
        this.RefreshReqLines();
    }
    
    public void TechnologyLockedNoReq()
    {
        this.isActiveRequirement = false;
        this.isTechUnlocked = false;

        this.RefreshReqLines();
    }

    public void RefreshActive()
    {
        // ForceUnlocked takes priority over the technology's state.
        if (this.ForceUnlocked)
        {
            this.isTechUnlocked = true;
            return;
        }
        
        if (this.currentTech.techState == TechTreeEnums.TechnologyState.Completed)
        {
            this.isTechUnlocked = true;
            return;
        }

        this.isTechUnlocked = false;
    }
    
    public void RefreshTechLines()
    {
        // A null list skips painting.
        if (this.lines == null)
            return;

        foreach (var line in this.lines)
        {
            if (this.isTechUnlocked)
                line.color = this.activeColor;
            else
                line.color = this.inActiveColor;
        }
    }
    
    public void RefreshReqLines()
    {
        if (this.requirementLines == null)
            return;

        foreach (var line in this.requirementLines)
        {
            if (this.isActiveRequirement)
                line.color = this.activeColor;
            else
                line.color = this.inActiveColor;
        }
    }

    public void ActivateReqLine(int index)
    {
        if (this.requirementLines == null)
            return;

        // There is no range check, so index must be a valid position in requirementLines.
        this.requirementLines[index].color = this.activeColor;
    }
    
    public void DeactivateReqLine(int index)
    {
        if (this.requirementLines == null)
            return;

        this.requirementLines[index].color = this.inActiveColor;
    }

    public void ActivatedReqLinesIfReqCompleted()
    {
        foreach (var req in this.requirements)
        {
            foreach (var activeRequirement in req.RequirementsList)
            {
                // A panel's line lights when any visible requirement in it is completed and the
                // current technology is completed. Several matches just relight the same line.
                if (activeRequirement.gameObject.activeSelf && activeRequirement.reqState == TechTreeEnums.TechnologyState.Completed)
                {
                    // IndexOf returns the first match, so a panel listed twice maps to the line of
                    // its first entry.
                    int indexOf = this.requirements.IndexOf(req);
                    if(this.currentTech.techState == TechTreeEnums.TechnologyState.Completed)
                        this.ActivateReqLine(indexOf);
                }
            }               
        }
    }
    
    public void ActivatedReqLinesIfReqCompletedForce()
    {
        foreach (var req in this.requirements)
        {
            int indexOf = this.requirements.IndexOf(req);
            this.ActivateReqLine(indexOf);
        }
    }

    public void DeactivatedReqLinesIfReqCompleted()
    {
        foreach (var req in this.requirements)
        {
            foreach (var activeRequirement in req.RequirementsList)
            {
                // Mirror of the activation pass: a visible Locked requirement darkens the line,
                // but only while the current technology is not completed.
                if (activeRequirement.gameObject.activeSelf && activeRequirement.reqState == TechTreeEnums.TechnologyState.Locked)
                {
                    int indexOf = this.requirements.IndexOf(req);
                    if (this.currentTech.techState != TechTreeEnums.TechnologyState.Completed)
                        this.DeactivateReqLine(indexOf);
                }
            }
        }
    }

    public void SetReqBorder(int reqAmount, float reqWidth)
    {
        // With zero requirements, every point of every border line is set to the origin.
        if (reqAmount == 0)
        {
            foreach (var line in borderReqLines)
            {
                for (int i = 0; i < line.Points.Length; i++)
                {
                    line.Points[i].Set(0f, 0f);
                }
            }
        }
        else
        {
            this.borderReqLines[0].Points[0].Set(-1f * (reqAmount * (reqWidth - 1.75f)), 11.5f);
            this.borderReqLines[0].Points[1].Set(-1f * (reqAmount * (reqWidth - 1.75f)), -11.5f);

            this.borderReqLines[3].Points[0].Set(0f, 11.5f);
            this.borderReqLines[3].Points[1].Set(0f, -11.5f);

            this.borderReqLines[1].Points[0].Set(0f, 0f);
            this.borderReqLines[1].Points[1].Set(-1f * (reqAmount * (reqWidth - 1.75f)), 0f);

            this.borderReqLines[2].Points[0].Set(0f, 0f);
            this.borderReqLines[2].Points[1].Set(-1f * (reqAmount * (reqWidth - 1.75f)), 0f);
        }
    }
}
